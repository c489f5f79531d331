/*
 * Builds a sample content set in code and saves it through XmlManager when the scene starts:
 * marker database addresses in Info, and two journals with two bundles each. Start replaces any
 * xmlSet already held by XmlManager before calling SaveFile.
 */
using ArLib;
using System.Xml.Serialization;
using UnityEngine;

public class XmlCreator : MonoBehaviour {

    void Start () {
        XmlManager<XmlSetSerialized>.Instance.xmlSet = new XmlSetSerialized();
        InfoSerialized inf = new InfoSerialized()
        {
            urlDataMarker = "https://s3.eu-central-1.amazonaws.com/valrito/marker/ValritoPlus.dat",
            urlXmlMarker = "https://s3.eu-central-1.amazonaws.com/valrito/marker/ValritoPlus.xml"
        };

        JournalSerialized gam1 = new JournalSerialized(1, 1, "Журнал 17");

        JournalSerialized gam2 = new JournalSerialized(2, 1, "Журнал 18");



        BundleSerialized bnd3 = new BundleSerialized("17_1", 1, "www", "www", "www", "joint", 42.6f, "yes");
        BundleSerialized bnd4 = new BundleSerialized("17_2", 1, "www", "www", "www", "joint", 12.6f, "yes");

        BundleSerialized bnd1 = new BundleSerialized("18_1", 1, "www", "www", "www", "joint", 32.6f, "yes");
        BundleSerialized bnd2 = new BundleSerialized("18_2", 1, "www", "www", "www", "joint", 42.6f, "yes");

        // The bundles whose first argument begins with 17_ go to the first journal and the 18_
        // ones to the second.
        gam1.Bundle.Add(bnd3);
        gam1.Bundle.Add(bnd4);

        gam2.Bundle.Add(bnd1);
        gam2.Bundle.Add(bnd2);


        XmlManager<XmlSetSerialized>.Instance.xmlSet.Info = inf;
        XmlManager<XmlSetSerialized>.Instance.xmlSet.Journal.Add(gam1);
        XmlManager<XmlSetSerialized>.Instance.xmlSet.Journal.Add(gam2);

        XmlManager<XmlSetSerialized>.Instance.SaveFile();

    }
}
