/*
 * Holds one promotional gift entry, read from XML attributes named like its properties. id and
 * version are Int32, so a missing attribute gives 0 and a non-integer value makes deserialization
 * throw. Missing string attributes stay null.
 */
using UnityEngine;
using System.Xml.Serialization;
using System;

public class GiftSerialized  {
	private System.Int32 _id;
	private System.String _alias;
	private System.String _url;
	private System.String _type;
	private System.String _make;
	private System.Int32 _version;

	
	[XmlAttribute]
	public System.Int32 id
	{
		get { return _id; }
		set { _id = value; }
	}
	
	[XmlAttribute]
	public System.String alias
	{
		get { return _alias; }
		set { _alias = value; }
	}
	
	[XmlAttribute]
	public System.String url
	{
		get { return _url; }
		set { _url = value; }
	}
	
	[XmlAttribute]
	public System.String type
	{
		get { return _type; }
		set { _type = value; }
	}
	
	[XmlAttribute]
	public System.String make
	{
		get { return _make; }
		set { _make = value; }
	}
	
	[XmlAttribute]
	public System.Int32 version
	{
		get { return _version; }
		set { _version = value; }
	}
}
