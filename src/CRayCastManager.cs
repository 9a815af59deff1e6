/*
 * Casts rays from the main camera through screen points: getRayHit answers a single query, and
 * LateUpdate raises EventCall_RayHit with the hit when device input 0 goes down while IsActive.
 */
using UnityEngine;

public class CRayCastManager : MonoBehaviour {
	public float rayDistance = 100.0f;
	public bool IsActive = true;
	private RaycastHit m_hit;
	public event EVENT_ELEMENT EventCall_RayHit;
	private static CRayCastManager g_instance;
		
	public static CRayCastManager getInstance(){
		if (g_instance == null){
			GameObject obj = new GameObject("CRayCastManager");
			g_instance = obj.AddComponent<CRayCastManager>();
		}
		return g_instance;
	}
	
	public object getRayHit(Vector3 screenPoint){
		Ray ray = Camera.main.ScreenPointToRay(screenPoint);
		// Returns a boxed RaycastHit, or null when nothing lies within rayDistance.
		if (Physics.Raycast(ray, out m_hit, rayDistance)){
			return m_hit;
		}
		return null;
	}
	
	void LateUpdate(){
		if (IsActive && InputMotion.DeviceInputDown(0)){
			Ray ray = Camera.main.ScreenPointToRay(InputMotion.DevicePosition);

			if (Physics.Raycast (ray, out m_hit, rayDistance) && EventCall_RayHit != null)
			{
				EventCall_RayHit (m_hit);
			}
		}
	}
}
