/*
 * Binds the generic XmlManager loader to XmlSetSerialized as a concrete component.
 */
using ArLib;
using UnityEngine;
using System.Xml.Serialization;
using System.Security.Cryptography;

public class XmlManagerArLib : XmlManager<XmlSetSerialized> { }
