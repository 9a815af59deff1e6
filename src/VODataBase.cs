/*
 * Holds a serialized list of view objects that ViewManager adopts from a loaded configuration.
 */
using System.Collections.Generic;
using UnityEngine;

public class VODataBase : MonoBehaviour
{
    public List<BaseViewObject> viewObject_list;
}
