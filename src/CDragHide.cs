/*
 * Marker component: CMonDragDropItem hides children carrying it during drags.
 */
using UnityEngine;

public class CDragHide : MonoBehaviour {
}
