/*
 * Changes how an avatar model looks: textures, shaders, colors and other material values on its
 * skinned mesh renderers, plus the size and emission of its particle effects. onAwake must run
 * first to cache the renderers and particle systems under the model, and the other methods work on
 * those caches. onStart applies a main texture and a matching alpha texture when two-texture mode
 * is set. Methods taking a part name act on the one renderer whose GameObject has that name; an
 * empty name means every renderer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


//! 模型更换皮肤，更换颜色，更换贴图
//! 模型使用shader等等的操作
[System.Serializable]
public class AvatarRender
{
    #region 模型载入
    //!avatar 模型名字
    public string name_model = string.Empty;
    //!模型贴图包名
    public string name_texPackage = string.Empty;
    //!模型对应贴图名
    public string name_texMap = string.Empty;
    //!使用两张贴图
    public bool m_isMultTexture = false;
    //!渲染部分
    SkinnedMeshRenderer[] m_Renders;
    //! 角色
    GameObject avatarGameObject;
    #endregion
    
    #region 模型渲染属性

    //! 模型材质集合
    private List<Material> m_Mats = new List<Material>();
    //! 特效列表
    ParticleSystem[] particleSet = null;
    /// <summary>
    /// Start sizes captured in onAwake, in the same order as particleSet.
    /// </summary>
    float[] sourceParticleSize = null;
    #endregion

    #region 模型渲染操作

    public void onAwake(GameObject gObj)
    {
        if (gObj == null)
        {
            return;
        }
        avatarGameObject = gObj;
        // GetComponentsInChildren without arguments skips inactive children, so parts disabled at
        // this moment are not cached.
        m_Renders = gObj.GetComponentsInChildren<SkinnedMeshRenderer>();

        particleSet = gObj.GetComponentsInChildren<ParticleSystem>();
        if (particleSet != null)
        {
            // Start sizes are recorded for each new model, and reSizeAvatarEffect always scales
            // from these originals.
            sourceParticleSize = new float[particleSet.Length];
            for (int i = 0; i < particleSet.Length; ++i)
            {
                sourceParticleSize[i] = particleSet[i].startSize;
            }
        }
    }
    public void reSizeAvatarEffect(float rate)
    {
        if (particleSet != null)
        {
            for (int i = 0; i < particleSet.Length; ++i)
            {
                // Scaling always starts from the recorded original, so rate 2 on a size of 0.5
                // gives 1.0 and rate 1 restores it, instead of compounding.
                particleSet[i].startSize = sourceParticleSize[i] * rate;
            }
        }
    }
    public void activeAvatarEffect(bool active)
    {
        if (particleSet != null)
        {
            for (int i = 0; i < particleSet.Length; ++i)
            {
                // Only emission is toggled; particles already alive finish their lifetime.
                particleSet[i].enableEmission = active;
            }
        }
    }
    public void onStart()
    {
        if (m_Renders == null)
        {
            return;
        }

        Texture tex = null;
        Texture alphaTex = null;
        // Textures are looked up only in two-texture mode; otherwise onStart changes nothing.
        if (m_isMultTexture)
        {
            tex = CResourceManager.getInstance().getPackageTexture(name_texPackage, name_texMap);
            alphaTex = CResourceManager.getInstance().getPackageTexture(name_texPackage, name_texMap + "_alpha");
            int underscoreIndex = name_texMap.IndexOf('_');
            // Alpha fallback: for name_texMap "hero_red", it first tries "hero_red_alpha", then
            // uses the part before the first underscore to try "hero_alpha".
            if (alphaTex == null && underscoreIndex >= 0)
            {
                alphaTex = CResourceManager.getInstance().getPackageTexture(name_texPackage, name_texMap.Substring(0, underscoreIndex) + "_alpha");
            }
        }

        for (int i = 0; i < m_Renders.Length; ++i)
        {
            if (m_isMultTexture)
            {
                if (tex != null)
                {
                    // Renderer.material gives each renderer its own material instance, so these
                    // changes do not alter the shared material asset.
                    m_Renders[i].material.SetTexture("_MainTex", tex);
                }
                if (alphaTex != null)
                {
                    m_Renders[i].material.SetTexture("_AlphTex", alphaTex);
                }
            }
        }
    }
    //即时模型中的部件
    SkinnedMeshRenderer getRenderPart( string partName )
    {
        if( m_Renders == null )
        {
            return null;
        }
        for( int i = 0 ; i < m_Renders.Length ; ++i )
        {
            // Returns the first renderer whose GameObject name matches exactly; it returns null
            // when there is no match or before onAwake.
            if( m_Renders[i].gameObject.name == partName )
            {
                return m_Renders[i];
            }
        }

        return null;
    }
    
    //改变整个body的模型贴图
    public void setTexture(string packName , string textureName,string partName = "")
    {
        if (m_Renders == null)
        {
            return;
        }
        // An empty part name means the whole body. A texture that cannot be loaded leaves every
        // material unchanged.
        if (partName == string.Empty)
        {
            Texture tex = CResourceManager.getInstance().getPackageTexture(packName, textureName);
            if (tex != null)
            {
                for (int i = 0; i < m_Renders.Length; ++i)
                {
                    m_Renders[i].material.SetTexture("_MainTex", tex);
                }
            }
        }
        else
        {
            SkinnedMeshRenderer render = getRenderPart(partName);
            if (render == null)
            {
                return;
            }
            Texture tex = CResourceManager.getInstance().getPackageTexture(packName, textureName);
            if (tex != null)
            {
                render.material.SetTexture("_MainTex", tex);
            }
        }        
    }

    //显示avatar
    public void displayAvatar(bool param)
    {
        if(avatarGameObject != null && m_Renders != null)
        {
            for(int i = 0 ; i < m_Renders.Length ; ++i )
            {
                // Only the renderers are switched, so particle effects and the GameObject stay
                // active.
                m_Renders[i].enabled = param;
            }
        }
    }
    //设置携带的材质的队列
    public void setRenderQueue( int nValue )
    {
        for( int i = 0 ; i < m_Renders.Length ; ++i )
        {
            // Materials with a higher queue value are drawn later.
            m_Renders[i].material.renderQueue = nValue;
        }
    }

    //对body附着在shader上
    public void setShader(string strName , string partName = "")
    {
        if (m_Renders == null)
        {
            return;
        }
        // An unknown shader name leaves all materials unchanged.
        Shader _shader = Shader.Find(strName);
        if (_shader == null)
        {
            return;
        }
        if (partName == string.Empty)
        {
            if (_shader != null)
            {
                for (int i = 0; i < m_Renders.Length; ++i)
                {
                    m_Renders[i].material.shader = _shader;
                }
            }
        }
        else
        {
            SkinnedMeshRenderer render = getRenderPart(partName);
            if (render == null)
            {
                return;
            }
            render.material.shader = _shader;
        }  
    }
    //设置shader增加效率
    public void setShaderLevel(int level)
    {
        if (m_Renders == null)
        {
            return;
        }
        for (int i = 0; i < m_Renders.Length; ++i)
        {
            // maximumLOD belongs to the Shader object, so it applies to every material using that
            // shader, not just this avatar's.
            m_Renders[i].material.shader.maximumLOD = level;
        }
    }
    //对body设置彩色
    public void setColor(Color color, string sName = "_Color",string partName="")
    {
        if (m_Renders == null)
        {
            return;
        }
        if (partName == string.Empty)
        {
            for (int i = 0; i < m_Renders.Length; ++i)
            {
                // sName defaults to "_Color", the usual main-color property.
                m_Renders[i].material.SetColor(sName, color);
            }
        }
        else
        {
            SkinnedMeshRenderer render = getRenderPart(partName);
            if (render == null)
            {
                return;
            }
            render.material.SetColor(sName, color);
        }
    }

    //设置模型的任意参数
    //包括角色透明度
    public void setValue(string strName, float value,string partName="")
    {
        if (m_Renders == null)
        {
            return;
        }
        if (partName == string.Empty)
        {
            for (int i = 0; i < m_Renders.Length; ++i)
            {
                m_Renders[i].material.SetFloat(strName, value);
            }
        }
        else
        {
            SkinnedMeshRenderer render = getRenderPart(partName);
            if (render == null)
            {
                return;
            }
            render.material.SetFloat(strName, value);
        }
    }
    
    //创建一个静态的角色模型用于载入
    public GameObject createAvatarEntity(string shaderName = "Diffuse")
    {
        GameObject avatarObj = new GameObject("clone_avatarEntity");
        if (m_Renders == null)
        {
            // With no cached renderers, the result is an empty object.
            return avatarObj;
        }
        List<Transform> tList = new List<Transform>();
        for (int i = 0; i < m_Renders.Length; i++)
        {
            // One object per renderer is built by MeshBaker.create_skinMeshObj with the given
            // shader name and "meshObj".
            GameObject _cloneObj = MeshBaker.create_skinMeshObj(m_Renders[i],shaderName,"meshObj");
            tList.Add(_cloneObj.transform);
        }
        for (int i = 0; i < tList.Count; i++)
        {
            tList[i].parent = avatarObj.transform;
        }
        // Position and scale come from the source model.
        avatarObj.transform.position = avatarGameObject.transform.position;
        avatarObj.transform.localScale = avatarGameObject.transform.localScale;

        //角色的欧拉角沿着X轴旋转90度
        Vector3 angleR = avatarGameObject.transform.eulerAngles;
        // For example, source angles of (0, 45, 0) give (-90, 45, 0).
        avatarObj.transform.eulerAngles = new Vector3(angleR.x - 90.0f, angleR.y, angleR.z);
        return avatarObj;
    }
    //角色释放
    public void onDestroy()
    {
        if (m_Renders != null)
        {
            for (int i = 0; i < m_Renders.Length; ++i)
            {
                // Entries are set to null, but the array keeps its length.
                m_Renders[i] = null;
            }
        }
    }
    #endregion
}
