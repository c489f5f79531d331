/*
 * Holds one downloadable content package: its version, asset, GIF and video links, type, size and
 * repeat setting, all carried as XML attributes.
 */
using UnityEngine;
using System.Xml.Serialization;
using System;

public class BundleSerialized  {
	private System.String _alias;
	private System.Int32 _version;
	private System.String _url;
	private System.String _gifurl;
	private System.String _videourl;
	private System.String _type;
	private System.Single _size;
	private System.String _repeat;
	
	/// <summary>
	/// XmlSerializer cannot build this type without a parameterless constructor.
	/// </summary>
	public BundleSerialized(){}
	
	/// <summary>
	/// Builds a bundle in code, with each argument copied into the field of the same name.
	/// </summary>
	public BundleSerialized(System.String alias, System.Int32 version, System.String url, System.String gifurl, System.String videourl, System.String type, System.Single size, System.String repeat) {
		_alias = alias;
		_version = version;
		_url = url;
		_gifurl = gifurl;
		_videourl = videourl;
		_type = type;
		_size = size;
		_repeat = repeat;
	}
	
	[XmlAttribute]
	public System.String alias
	{
		get { return _alias; }
		set { _alias = value; }
	}
	
	[XmlAttribute]
	public System.Int32 version
	{
		get { return _version; }
		set { _version = value; }
	}

	[XmlAttribute]
	public System.String url
	{
		get { return _url; }
		set { _url = value; }
	}
	
	[XmlAttribute]
	public System.String gifurl
	{
		get { return _gifurl; }
		set { _gifurl = value; }
	}
	
	[XmlAttribute]
	public System.String videourl
	{
		get { return _videourl; }
		set { _videourl = value; }
	}

	/// <summary>
	/// repeat is plain text, not a bool, so any string passes through unchanged.
	/// </summary>
	[XmlAttribute]
	public System.String repeat
	{
		get { return _repeat; }
		set { _repeat = value; }
	}

	[XmlAttribute]
	public System.String type
	{
		get { return _type; }
		set { _type = value; }
	}
	
	/// <summary>
	/// size is a float parsed in invariant culture, so "1.5" works and "1,5" throws.
	/// </summary>
	[XmlAttribute]
	public System.Single size
	{
		get { return _size; }
		set { _size = value; }
	}
}
