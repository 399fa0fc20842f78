/*
 * 
 * This editor class allow to craft a map face anim bank
 * 
 */


using UnityEngine;


/// <summary>
/// Edits a single face anim bank at run time through boolean flags that Update polls every frame.
/// </summary>
public class MapFaceAnimEditor: MonoBehaviour
{

    public MapFaceAnimBank m_MapFaceAnimBank;

    // Debugging variables
    public string m_MapFaceAnimBankName = string.Empty;
    /// <summary>
    /// Each flag is a one-shot trigger: setting it to true runs the matching action on the next
    /// Update, which then resets it to false.
    /// </summary>
    public bool m_dbgCreateNewBank = false;
    public bool m_dbgLoadBankData = false;
    public bool m_dbgSaveBankData = false;


    public void createNewFaceAnimBank()
    {
        m_MapFaceAnimBank = new MapFaceAnimBank();
    }

    public MapFaceAnimBank loadFaceAnimBank(string animBankName)
    {
        // When no asset loads, data is null and an empty bank is returned instead of null.
        MapFaceAnimBankData data = FileIOManager.LoadAsset_Legacy<MapFaceAnimBankData>(animBankName);
        MapFaceAnimBank mapFaceAnimBank = new MapFaceAnimBank();

        if (data != null)
        {
            mapFaceAnimBank.setVars(data, null);
        }

        return mapFaceAnimBank;
    }

    public void saveFaceAnimBank()
    {
        // Writes under m_MapFaceAnimBankName, the same name the load flag reads from.
        MapFaceAnimBankData data = new MapFaceAnimBankData(m_MapFaceAnimBank); 
        FileIOManager.SaveAsset_Legacy<MapFaceAnimBankData>(data, m_MapFaceAnimBankName);
    }

    public void updateMapFaceAnimBankEdition()
    {
        // The checks run create, then load, then save, so if all three flags are set in one frame
        // the save writes the bank that was just loaded.
        if (m_dbgCreateNewBank)
        {
            createNewFaceAnimBank();
            m_dbgCreateNewBank = false;
        }

        if (m_dbgLoadBankData)
        {
            m_MapFaceAnimBank = loadFaceAnimBank(m_MapFaceAnimBankName);
            m_dbgLoadBankData = false;
        }

        if (m_dbgSaveBankData)
        {
            saveFaceAnimBank();
            m_dbgSaveBankData = false;
        }
    }



	//////////////////////////////////////////////////////////
	/// Update & Preload Functions
	//////////////////////////////////////////////////////////
    public void Update()
    {
        updateMapFaceAnimBankEdition();
    }
}
