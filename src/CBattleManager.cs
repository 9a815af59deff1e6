using UnityEngine;

public class CBattleManager 
{
    // battle event register
    public EVENT_ELEMENT EventCall_Battle = null;

    // battle singleton
    static CBattleManager g_instance;

    /** next position. using when beatking
	 * 
	 * @param cAvatar - Source Attacker
	 * @param tAvatar - Target Attacker
	 * @param t - offset factor
	 * @return position - next position
	 * 
	 */
    public Vector3 getActionPosition(CAvatar cAvatar, CAvatar tAvatar, float t = 1.0f)
    {

        // With a null avatar this logs and returns the origin.
        if (cAvatar == null || tAvatar == null)
        {
            DebugConsole.LogError("CBattleAction.getActionPosition(); param is null", 2, string.Empty, string.Empty);
            return new Vector3(0, 0, 0);
        }

        t = Mathf.Clamp01(t);

        Vector3 direction = tAvatar.character.transform.position - cAvatar.character.transform.position;

        direction = direction.normalized;

        float distance = Vector3.Distance(tAvatar.character.transform.position, cAvatar.character.transform.position);

        // Point on the line toward the target where the two bound radii would touch, scaled by t.
        // Ten units apart with radii 1 and 1: t = 1 gives 8 units out, t = 0.5 gives 4. Radii
        // larger than the distance give a point behind the attacker.
        Vector3 vAction = (cAvatar.character.transform.position + t * direction * (distance
                          - cAvatar.avatarCapsule.boundRadius - tAvatar.avatarCapsule.boundRadius));

        return vAction;
    }


    /** the meet position. using when Motion
	 * 
	 * @param cAvatar - Source Attacker
	 * @param tAvatar - Target Attacker
	 * @param pos_a - out ;
	 * @param pos_b - out ;
	 * 
	 */
    public void getMeetPosition(CAvatar cAvatar, CAvatar tAvatar, ref Vector3 pos_a, ref Vector3 pos_b,float offset = 0)
    {

        // With a null avatar the output positions are left unchanged.
        if (cAvatar == null || tAvatar == null)
        {
            DebugConsole.LogError("CBattleAction.getActionPosition(); param is null", 2, string.Empty, string.Empty);
            return;
        }

        Vector3 direction = tAvatar.character.transform.position - cAvatar.character.transform.position;

        // Midpoint moved by offset toward the target. Attacker at 0, target at 10 on x, radii 1,
        // offset 0: pos_a is 4, pos_b is 6.
        Vector3 meetPoint = (tAvatar.character.transform.position + cAvatar.character.transform.position) / 2 + direction.normalized * offset;
        pos_a = -direction.normalized * cAvatar.avatarCapsule.boundRadius + meetPoint;
        pos_b = direction.normalized * tAvatar.avatarCapsule.boundRadius + meetPoint;
    }

    float buf_time;
    public bool checkRun(float clicktime = 0.2f)
    {
        // Called every frame, this sends "BATTLE_RUN" at most once per clicktime; the counter
        // resets to 0, dropping any excess time.
        buf_time += Time.deltaTime;
        if (buf_time >= clicktime)
        {
            CNetworkMonitor.getInstance().callLuaFunc("BATTLE_RUN", null);
            buf_time = 0;
            return true;
        }
        return false;
    }
    public void resetRun()
    {
        buf_time = 0;
    }

    // Loop Control for battle
    public void remove_battle_loop()
    {
        this.EventCall_Battle = null;
    }

    // this function is call by network event ,without lock, so take carefull to acess the data
    public void add_battle_loop(EVENT_ELEMENT loop_call)
    {
        // Only one loop is held; adding replaces the previous one.
        this.EventCall_Battle = loop_call;
    }



    //------------------------------------------------------------------
    // singleton of battle
    public static CBattleManager getInstance()
    {
        if (g_instance == null)
        {
            g_instance = new CBattleManager();
        }
        return g_instance;
    }

    //------------------------------------------------------------------------------------
    // 刷新
    public void onUpdate()
    {
        if (EventCall_Battle != null)
            EventCall_Battle(null);
    }


}
