/*
 * Serializable list of animation bank entries, each pairing an animation path with a key;
 * SafeConvert rewrites each entry's path through AssetPath's legacy conversion as a skeleton
 * animation asset.
 */
using System;

[Serializable]
public class AnimBankItem
{
	public AnimBankItem()
	{
	}

    public string m_Anim = string.Empty;
    public string m_Key = string.Empty;
}


[Serializable]
public class AnimBankData
{
    public string[] a_Anim;
    public AnimBankItem[] ma_AnimBankItem;

    public AnimBankData()
    {
    }

    public void SafeConvert()
    {
        if (ma_AnimBankItem != null)
        {
            foreach (AnimBankItem animItem in ma_AnimBankItem)
            {
                animItem.m_Anim = AssetPath.SafeLegacyPathConvert("UPDG", AssetType.SkeletonAnim, animItem.m_Anim);
            }
        }
    }
}
