using ArLib;
using UnityEngine;
using System.Xml.Serialization;
using System.Security.Cryptography;
using ArLib.Data;

public class XmlManagerArLib : XmlManager<XmlSetSerialized> { }
