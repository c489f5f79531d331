/*
 * Holds one bundle entry for XmlSerializer: each public property maps to an XML attribute of the
 * same name and is backed by a private field with no extra logic. Values are strings except
 * version, an int, and size, a float.
 */
using System.Xml.Serialization;
namespace ArLib.Xml
{
  public class BundleSerializedXml
  {
    private string _alias;
    [XmlAttribute]
    public string alias
    {
      get { return _alias; }
      set { _alias = value; }
    }
    private int _version;
    [XmlAttribute]
    public int version
    {
      get { return _version; }
      set { _version = value; }
    }

    private string _url;
    [XmlAttribute]
    public string url
    {
      get { return _url; }
      set { _url = value; }
    }

    private string _gifurl;
    [XmlAttribute]
    public string gifurl
    {
      get { return _gifurl; }
      set { _gifurl = value; }
    }

    private string _imageurl;
    [XmlAttribute]
    public string imageurl
    {
      get { return _imageurl; }
      set { _imageurl = value; }
    }

    private string _videourl;
    [XmlAttribute]
    public string videourl
    {
      get { return _videourl; }
      set { _videourl = value; }
    }

    private string _modelurl;
    [XmlAttribute]
    public string modelurl
    {
      get { return _modelurl; }
      set { _modelurl = value; }
    }

    private string _formatModel;
    [XmlAttribute]
    public string formatModel
    {
      get { return _formatModel; }
      set { _formatModel = value; }
    }


    /// <summary>
    /// repeat is kept as a string rather than a bool or number, so the attribute text is stored
    /// unchanged.
    /// </summary>
    private string _repeat;
    [XmlAttribute]
    public string repeat
    {
      get { return _repeat; }
      set { _repeat = value; }
    }

    /// <summary>
    /// type is free text here and is not declared as the TypeUrl enum.
    /// </summary>
    private string _type;
    [XmlAttribute]
    public string type
    {
      get { return _type; }
      set { _type = value; }
    }
    /// <summary>
    /// size is read as an XML float, so a non-numeric attribute makes deserialization throw.
    /// </summary>
    private float _size;
    [XmlAttribute]
    public float size
    {
      get { return _size; }
      set { _size = value; }
    }

    /// <summary>
    /// XmlSerializer needs a public parameterless constructor to create instances.
    /// </summary>
    public BundleSerializedXml ()
    {

    }
    /// <summary>
    /// Leaves imageurl, modelurl and formatModel unset, so they stay null.
    /// </summary>
    public BundleSerializedXml (string alias , int version , string url , string gifurl , string videourl , string type , float size , string repeat )
    {
      _alias = alias;
      _version = version;
      _url = url;
      _gifurl = gifurl;
      _videourl = videourl;
      _type = type;
      _size = size;
      _repeat = repeat;
    }
  }
}
