/*
 * Builds the gift list from the XML-loaded gifts and counts how many to flag as new, comparing
 * them with data saved in PlayerPrefs under "Gift". Start loads the saved strings first, so
 * GenerateGiftContainer can compare each gift by position. The count goes to a badge in
 * PopupManager. The saved data is rewritten when it was missing or its gift count no longer
 * matches.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using ArLib;

public class GiftManager : MonoBehaviour
{
    public GameObject giftList;
    public GameObject giftContainer;

    public static GiftManager Instance { get; set; }

    private string saveData;
    private string saveDataVersion;
    private string saveDataMake;
    private int countNewGift;

    /// <summary>
    /// Saved versions and make flags, parallel to the gift list by index; both are null until
    /// LoadData runs.
    /// </summary>
    private string[] gVersion;
    private string[] gMake;

    private bool isSave;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        LoadGift();
        GenerateGiftContainer();
    }

    public void GenerateGiftContainer()
    {
        int i = 0;
        isSave = false;

        foreach (GiftSerialized gift in XmlManager<XmlSetSerialized>.Instance.xmlSet.Gift)
        {
            GameObject loadedTemplate = Instantiate(giftContainer, Vector3.zero, Quaternion.identity);
            GiftContainer container = loadedTemplate.GetComponent<GiftContainer>();
            container.GiftSerialized = gift;
            loadedTemplate.transform.SetParent(giftList.transform, false);
            CheckVerisonAndMakeGift(i, gift);
            i++;
        }

        if (countNewGift > 0)
        {
            PopupManager.Instance.renewalCountGift.SetActive(true);
            PopupManager.Instance.renewalCountGift.transform.GetChild(0).GetComponent<Text>().text = countNewGift.ToString();
        }

        if (isSave)
        {
            SaveData(false);
        }
    }

    private void CheckVerisonAndMakeGift(int i, GiftSerialized gift)
    {
        // Saved data is used only when its version count equals the current gift count. Otherwise
        // every gift whose make is "new" counts, and the data is saved again.
        if (gVersion != null && gMake != null &&
            gVersion.Length == XmlManager<XmlSetSerialized>.Instance.xmlSet.Gift.Count)
        {
            // A changed version counts the gift only if it is marked "new"; an unchanged version
            // counts it when the saved flag is 1.
            if (int.Parse(gVersion[i]) != gift.version)
            {
                if (gift.make == "new")
                {
                    countNewGift++;
                }
            }
            else
            {
                if (int.Parse(gMake[i]) == 1)
                {
                    countNewGift++;
                }
            }
        }
        else
        {
            if (gift.make == "new")
            {
                countNewGift++;
            }
            isSave = true;
        }
    }

    /// <summary>
    /// Writes the versions joined by '%' and ended by '|', then the make flags in the same way. Two
    /// gifts with versions 3 and 5, the first marked "new", give "3%5|1%0|". With isSaveZero true
    /// every flag is written as 0, so unchanged gifts stop counting on the next load.
    /// </summary>
    public void SaveData(bool isSaveZero)
    {
        saveDataVersion = string.Empty;
        saveDataMake= string.Empty;

        for (int i = 0; i < XmlManager<XmlSetSerialized>.Instance.xmlSet.Gift.Count; i++)
        {
            if (XmlManager<XmlSetSerialized>.Instance.xmlSet.Gift.Count - 1 == i)
            {
                saveDataVersion = saveDataVersion + XmlManager<XmlSetSerialized>.Instance.xmlSet.Gift[i].version + "|";
                if (XmlManager<XmlSetSerialized>.Instance.xmlSet.Gift[i].make == "new" && !isSaveZero)
                {
                    saveDataMake = saveDataMake + 1 + "|";
                }
                else
                {
                    saveDataMake = saveDataMake + 0 + "|";
                }
            }
            else
            {
                saveDataVersion = saveDataVersion + XmlManager<XmlSetSerialized>.Instance.xmlSet.Gift[i].version + "%";
                if (XmlManager<XmlSetSerialized>.Instance.xmlSet.Gift[i].make == "new" && !isSaveZero)
                {
                    saveDataMake = saveDataMake + 1 + "%";
                }
                else
                {
                    saveDataMake = saveDataMake + 0 + "%";
                }
            }
        }

        saveData = saveDataVersion + saveDataMake;

        PlayerPrefs.SetString("Gift", saveData);
        PlayerPrefs.Save();
    }

    public void LoadGift()
    {
        saveData = PlayerPrefs.GetString("Gift");
        if (PlayerPrefs.HasKey("Gift"))
        {
            LoadData();
        }
    }

    public void LoadData()
    {
        // Splitting "3%5|1%0|" on '|' gives "3%5", "1%0" and an empty tail, so gVersion becomes
        // ["3","5"] and gMake becomes ["1","0"].
        string[] savedParts = saveData.Split(new char[] { '|' });

        gVersion = savedParts[0].Split(new char[] { '%' });
        gMake = savedParts[1].Split(new char[] { '%' });
    }
}
