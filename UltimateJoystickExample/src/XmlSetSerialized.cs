/*
 * Object model for the app's content XML, read and written by XmlSerializer. XmlSetSerialized maps
 * to the ValritoApp root element: its scalar properties become attributes, Info and InfoRotation
 * become child elements, and the Journal and Gift lists become Journals and Gifts wrappers holding
 * one Journal or Gift element per entry. Two XmlIgnore arrays are filled only by the Generate
 * methods from the loaded Journal list. InfoSerialized carries marker file addresses, a marker
 * version, update texts and store links as attributes of the Info element.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
[XmlRoot(ElementName = "ValritoApp")]
public class XmlSetSerialized
{
    /// <summary>
    /// Default returned by id when the XML carries no id attribute.
    /// </summary>
    int _valritoID = 1;
    private string _appVersion;
    private string _isCriticalUpdate;
    private string _isTables;
    private string _isTablesNew;
    private string _textsUpdate;
    private string _vova;
    private string _test;
    private string _prod;
    [XmlElement("Info")]
    public InfoSerialized Info;

    [XmlElement("InfoRotation")]
    public InfoRotationSerialized InfoRotation;

    /// <summary>
    /// Initialized here so the list is never null for XML without a Journals element, and Add works
    /// on a freshly built set.
    /// </summary>
    [XmlArray("Journals"), XmlArrayItem("Journal", typeof(JournalSerialized))]
    public List<JournalSerialized> Journal = new List<JournalSerialized>();

    [XmlArray("Gifts"), XmlArrayItem("Gift", typeof(GiftSerialized))]
    public List<GiftSerialized> Gift = new List<GiftSerialized>();

    /// <summary>
    /// Not serialized; stays null until GenerateJournalList runs.
    /// </summary>
    [XmlIgnore]
    public int[] JournalValue;

    [XmlIgnore]
    public string[] BundlesJournal;

    /// <summary>
    /// XmlSerializer calls this constructor first, so Info and InfoRotation are objects even when
    /// their elements are missing from the file.
    /// </summary>
    public XmlSetSerialized()
    {
        Info = new InfoSerialized();
        InfoRotation = new InfoRotationSerialized();
    }

    [XmlAttribute]
    public int id
    {
        get
        {
            return _valritoID;
        }
        set
        {
            _valritoID = value;
        }
    }

    [XmlAttribute]
    public string AppVersion
    {
        get { return _appVersion; }
        set { _appVersion = value; }
    }
    [XmlAttribute]
    public string IsCriticalUpdate
    {
        get { return _isCriticalUpdate; }
        set { _isCriticalUpdate = value; }
    }
    [XmlAttribute]
    public string IsTables
    {
        get { return _isTables; }
        set { _isTables = value; }
    }
    [XmlAttribute]
    public string IsTablesNew
    {
        get { return _isTablesNew; }
        set { _isTablesNew = value; }
    }

    [XmlAttribute]
    public string TextsUpdate
    {
        get { return _textsUpdate; }
        set { _textsUpdate = value; }
    }

    [XmlAttribute]
    public string prod { get { return _prod; } set { _prod = value; } }

    [XmlAttribute]
    public string test { get { return _test; } set { _test = value; } }
    [XmlAttribute]
    public string vova { get { return _vova; } set { _vova = value; } }


    /// <summary>
    /// Copies the journal ids in list order: journals with ids 1 and 2 give [1, 2]; an empty list
    /// gives an empty array.
    /// </summary>
    public void GenerateJournalList()
    {
        List<int> value = new List<int>();
        foreach (var i in Journal)
        {
            value.Add(i.id);
        }

        JournalValue = value.ToArray();
    }

    /// <summary>
    /// selected is a list index, not a journal id, and must be between 0 and Journal.Count - 1 or
    /// the List indexer throws ArgumentOutOfRangeException; the result holds that journal's bundle
    /// aliases in order.
    /// </summary>
    public void GenerateJournalListBundle(int selected)
    {
        List<string> value = new List<string>();
        foreach (var i in Journal[selected].Bundle)
        {
            value.Add(i.alias);
        }

        BundlesJournal = value.ToArray();
    }
}

/// <summary>
/// Serialized as attributes of the Info element; each property only wraps its backing field.
/// </summary>
public class InfoSerialized
{
    private string _urlDataMarker;
    private string _urlXmlMarker;
    private int _versionMarkers;
    private string _textTitleUpdateBundles;
    private string _textUpdateBundles;
    private string _textTitleNewBundles;
    private string _textNewBundles;
    private string _urlGoogleApp;
    private string _urlIosApp;

    [XmlAttribute]
    public string urlDataMarker
    {
        get { return _urlDataMarker; }
        set { _urlDataMarker = value; }
    }

    [XmlAttribute]
    public string urlXmlMarker
    {
        get { return _urlXmlMarker; }
        set { _urlXmlMarker = value; }
    }

    /// <summary>
    /// Parsed as an int attribute; it stays 0 when the attribute is absent.
    /// </summary>
    [XmlAttribute]
    public int versionMarkers
    {
        get { return _versionMarkers; }
        set { _versionMarkers = value; }
    }

    [XmlAttribute]
    public string TextUpdateBundles
    {
        get { return _textUpdateBundles; }
        set { _textUpdateBundles = value; }
    }

    [XmlAttribute]
    public string TextNewBundles
    {
        get { return _textNewBundles; }
        set { _textNewBundles = value; }
    }

    [XmlAttribute]
    public string urlGoogleApp
    {
        get { return _urlGoogleApp; }
        set { _urlGoogleApp = value; }
    }

    [XmlAttribute]
    public string urlIosApp
    {
        get { return _urlIosApp; }
        set { _urlIosApp = value; }
    }

    [XmlAttribute]
    public string TextTitleUpdateBundles
    {
        get { return _textTitleUpdateBundles; }
        set { _textTitleUpdateBundles = value; }
    }

    [XmlAttribute]
    public string TextTitleNewBundles
    {
        get { return _textTitleNewBundles; }
        set { _textTitleNewBundles = value; }
    }
}
