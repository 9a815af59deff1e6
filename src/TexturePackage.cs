/*
 * Holds an inspector-filled texture array and returns the first non-null texture with a matching
 * name, or null when none matches or the array is unset.
 */
using UnityEngine;


//texturepackage:cache some texture

public class TexturePackage:MonoBehaviour
{
    public Texture[] lstTexture;

    public Texture getTexture(string texName)
    {
        if (lstTexture == null)
        {
            return null;
        }
        for (int i = 0; i < lstTexture.Length; i++)
        {
            if(lstTexture[i]!=null&&lstTexture[i].name==texName)
            {
                return lstTexture[i];
            }
        }
        return null;
    }
}
