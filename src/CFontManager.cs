/*
 * Lazily caches one system font loaded from Resources. It also finds NGUI UIFont components by
 * name on an atlas prefab loaded from an asset bundle.
 */
using UnityEngine;

public class CFontManager
{
    static CFontManager instance = null;
    public static CFontManager getInstance()
    {
        if( instance == null )
        {
            instance = new CFontManager();
        }
        return instance;
    }

    Font systemFont;

    public Font getSystemFont()
    {
        if( systemFont == null )
        {
            // A failed load leaves the field null, so the load is tried again on the next call.
            systemFont = Resources.Load("font/ui_font_system") as Font;
        }

        return systemFont;
    }

    public UIFont getUIFont(string strFontName, string strAtlasName)
    {
        UIFont ft = null;
        // The bundle path is the UI folder, the atlas name and the shared extension.
        AssetBundle ab = CResourceManager.getInstance().loadAssetBundleAtPath(GlobalPath.PATH_UI + "/" + strAtlasName + GlobalPath.Extension, true);
        if( ab != null )
        {
            GameObject atlas = ab.Load(strAtlasName, typeof(GameObject)) as GameObject;
            if( atlas != null )
            {
                UIFont[] lstFont = atlas.GetComponents<UIFont>();
                int fontCount = lstFont.Length;
                for( int i = 0; i < fontCount; i++ )
                {
                    // The first font whose name matches wins. The result is null when the bundle,
                    // the atlas object or a matching font is missing.
                    if( lstFont[i].fontName == strFontName )
                    {
                        ft = lstFont[i];
                        break;
                    }
                }
            }
        }

        return ft;
    }
}
