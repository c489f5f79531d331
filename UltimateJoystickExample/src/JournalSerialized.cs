/*
 * Holds one magazine issue. id, version, name, type and isUpdate come from attributes, and its
 * content packages come from a Bundles element holding Bundle children.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;
using System;

public class JournalSerialized  {
	private System.Int32 _id;
	private System.Int32 _version;
	private System.String _name;
	private System.String _type;
	private System.String _isUpdate;

	/// <summary>
	/// Both constructors create this list, so it is empty rather than null when the XML has no
	/// Bundles element.
	/// </summary>
	[XmlArray("Bundles"), XmlArrayItem("Bundle", typeof(BundleSerialized))]
	public List<BundleSerialized> Bundle;

	public JournalSerialized (){
		Bundle = new List<BundleSerialized> ();
	}
	
	public JournalSerialized (System.Int32 id, System.Int32 version, System.String name){
		Bundle = new List<BundleSerialized> ();
		_id = id;
		_version = version;
		_name = name;
	}

	[XmlAttribute]
	public System.Int32 id
	{
		get { return _id; }
		set { _id = value; }
	}
	
	[XmlAttribute]
	public System.Int32 version
	{
		get { return _version; }
		set { _version = value; }
	}
	
	[XmlAttribute]
	public System.String name
	{
		get { return _name; }
		set { _name = value; }
	}
	
	[XmlAttribute]
	public System.String type
	{
		get { return _type; }
		set { _type = value; }
	}
	
	/// <summary>
	/// isUpdate is kept as raw text, so callers compare strings rather than read a bool.
	/// </summary>
	[XmlAttribute]
	public System.String isUpdate
	{
		get { return _isUpdate; }
		set { _isUpdate = value; }
	}
}
