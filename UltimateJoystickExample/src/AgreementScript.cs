/*
 * Shows a terms screen once. Accepting writes a four-byte marker file to persistent storage, and
 * later runs that find the marker show the start screen and remove this object straight away.
 */
using System.IO;
using UnityEngine;

public class AgreementScript : MonoBehaviour
{
    public GameObject startScreen;
    // Use this for initialization
    void Start()
    {
        if (ReadAgree())
        {
            startScreen.SetActive(true);
            // Destroy removes the whole GameObject this script is on, not just the script.
            Destroy(gameObject);
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Agree()
    {
        SaveAgree();
        startScreen.SetActive(true);
        Destroy(gameObject);
    }
    private void SaveAgree()
    {
        string filepath = Application.persistentDataPath + "/agree.sav";
        byte[] bytes = new byte[] { 0xAA, 0xBB, 0xCC, 0xDD };
        File.WriteAllBytes(filepath, bytes);
    }
    private bool ReadAgree()
    {
        string filepath = Application.persistentDataPath + "/agree.sav";
        // A missing file, a wrong length or any other byte content all count as not yet agreed.
        if (!File.Exists(filepath))
        {
            return false;
        }
        byte[] bytes = File.ReadAllBytes(filepath);
        if (bytes == null || bytes.Length != 4)
        {
            return false;
        }
        if (bytes[0] == 0xAA && bytes[1] == 0xBB && bytes[2] == 0xCC && bytes[3] == 0xDD)
        {
            return true;
        }
        return false;
    }
}
