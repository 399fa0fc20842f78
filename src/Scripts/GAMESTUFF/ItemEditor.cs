/*
 * Inspector-driven debug tool: setting a flag saves or loads m_Item under m_ItemName on the next
 * Update, and each flag is cleared before acting so it fires once.
 */
using UnityEngine;

public class ItemEditor : MonoBehaviour
{
	public Item m_Item;

	public bool m_Dbg_SaveItem;

	public bool m_Dbg_LoadItem;

	public string m_ItemName = "PACK:Item:NAME";

	private void Start()
	{
	}

	private void Update()
	{
		if (m_Dbg_SaveItem)
		{
			m_Dbg_SaveItem = false;
			ManifestData contents = CommonSerializer.SaveField(m_Item);
			FileIOManager.SaveAsset_Legacy(contents, m_ItemName);
		}
		if (m_Dbg_LoadItem)
		{
			m_Dbg_LoadItem = false;
			m_Item = FileIOManager.LoadAssetResource<Item>(m_ItemName);
		}
	}
}
