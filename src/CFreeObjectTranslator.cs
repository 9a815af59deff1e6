/*
 * Queues objects created by Lua so they can be removed from an ObjectTranslator's tables, then
 * removes them all at once when onUpdate runs. freeObject and onUpdate both lock the same list, so
 * objects can be queued from one thread and removed on the thread that calls onUpdate. The list is
 * created only in getInstance.
 */
using System.Collections.Generic;
using LuaInterface;

/// <summary>这个类用于用于清除LUA产生的临时对象。使用这个类主要是因为在LUA中直接使用Destroy无法释放内存</summary>
public class CFreeObjectTranslator
{
    public static CFreeObjectTranslator g_instance;
    private List<ObjTrans> m_lstObjTran;

    public CFreeObjectTranslator() { }

    /// <summary>
    /// The list is assigned only here, so instances must come from getInstance and not from the
    /// public constructor.
    /// </summary>
    public static CFreeObjectTranslator getInstance()
    {
        if (g_instance == null)
        {
            g_instance = new CFreeObjectTranslator();
            g_instance.m_lstObjTran = new List<ObjTrans>();
            return g_instance;
        }
        return g_instance;
    }

    /// <sumarry>Hash号，要释放的Object，存放Object的Hash表</sumarry>
    public void freeObject(int nKey, object oObject, ObjectTranslator oObjectTranslator)
    {
        lock (m_lstObjTran)
        {
            ObjTrans objTrans = new ObjTrans();
            objTrans.m_nKey = nKey;
            objTrans.m_Object = oObject;
            objTrans.m_Translator = oObjectTranslator;
            m_lstObjTran.Add(objTrans);
        }
    }

    public void onUpdate()
    {
        lock (m_lstObjTran)
        {
            if (m_lstObjTran.Count > 0)
            {
                for (int i = 0; i < m_lstObjTran.Count; i++)
                {
                    // Both directions are removed, key to object in objects and object to key in
                    // objectsBackMap, so the translator keeps no reference to the object.
                    m_lstObjTran[i].m_Translator.objects.Remove(m_lstObjTran[i].m_nKey);
                    m_lstObjTran[i].m_Translator.objectsBackMap.Remove(m_lstObjTran[i].m_Object);
                    m_lstObjTran[i].m_Translator = null;
                    m_lstObjTran[i].m_Object = null;
                }
                m_lstObjTran.Clear();
            }
        }
    }

    private class ObjTrans
    {
        public int m_nKey;
        public object m_Object;
        public ObjectTranslator m_Translator;
    }
}
