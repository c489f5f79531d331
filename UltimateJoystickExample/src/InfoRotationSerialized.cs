/*
 * Holds camera rotation and zoom settings read from XML. Each public float property is read or
 * written as an attribute with the same name. XmlSerializer ignores the private backing fields.
 * The implicit parameterless constructor is what lets XmlSerializer create the object.
 */
using UnityEngine;
using System.Xml.Serialization;
using System;

public class InfoRotationSerialized  {
	private System.Single _zoomSpeed;
	private System.Single _moveSpeedRotation;
	private System.Single _transparencyMarker;
	private System.Single _turnSpeed;
	private System.Single _chaseLenghtOnMarker;
	private System.Single _chaseLenghtFromMarker;
	private System.Single _moveSpeedY;
	private System.Single _positionX;
	private System.Single _positionY;
	private System.Single _positionZ;
	private System.Single _angleMax;
	private System.Single _angleMin;
	private System.Single _transitionTime;
	private System.Single _angleYStabilization;

	
	/// <summary>
	/// Floats are parsed in invariant culture, so "0.5" is accepted but "0,5" makes deserialization
	/// throw. An absent attribute leaves the value at 0.
	/// </summary>
	[XmlAttribute]
	public System.Single zoomSpeed
	{
		get { return _zoomSpeed; }
		set { _zoomSpeed = value; }
	}
	
	[XmlAttribute]
	public System.Single moveSpeedRotation
	{
		get { return _moveSpeedRotation; }
		set { _moveSpeedRotation = value; }
	}
	
	[XmlAttribute]
	public System.Single transparencyMarker
	{
		get { return _transparencyMarker; }
		set { _transparencyMarker = value; }
	}
	
	[XmlAttribute]
	public System.Single turnSpeed
	{
		get { return _turnSpeed; }
		set { _turnSpeed = value; }
	}
	
	/// <summary>
	/// Attribute names are matched exactly and case-sensitively, so the XML must spell this
	/// chaseLenghtOnMarker, misspelling included.
	/// </summary>
	[XmlAttribute]
	public System.Single chaseLenghtOnMarker
	{
		get { return _chaseLenghtOnMarker; }
		set { _chaseLenghtOnMarker = value; }
	}
	
	[XmlAttribute]
	public System.Single chaseLenghtFromMarker
	{
		get { return _chaseLenghtFromMarker; }
		set { _chaseLenghtFromMarker = value; }
	}
	
	[XmlAttribute]
	public System.Single moveSpeedY
	{
		get { return _moveSpeedY; }
		set { _moveSpeedY = value; }
	}
	
	[XmlAttribute]
	public System.Single positionX
	{
		get { return _positionX; }
		set { _positionX = value; }
	}
	
	[XmlAttribute]
	public System.Single positionY
	{
		get { return _positionY; }
		set { _positionY = value; }
	}
	
	[XmlAttribute]
	public System.Single positionZ
	{
		get { return _positionZ; }
		set { _positionZ = value; }
	}
	
	/// <summary>
	/// Nothing here checks that angleMax is at least angleMin; both are stored exactly as read.
	/// </summary>
	[XmlAttribute]
	public System.Single angleMax
	{
		get { return _angleMax; }
		set { _angleMax = value; }
	}
	
	[XmlAttribute]
	public System.Single angleMin
	{
		get { return _angleMin; }
		set { _angleMin = value; }
	}
	
	[XmlAttribute]
	public System.Single transitionTime
	{
		get { return _transitionTime; }
		set { _transitionTime = value; }
	}
	
	[XmlAttribute]
	public System.Single angleYStabilization
	{
		get { return _angleYStabilization; }
		set { _angleYStabilization = value; }
	}
}
