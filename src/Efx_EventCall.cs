/*
 * On play, passes eventID and param to the Lua event dispatcher.
 */
using UnityEngine;

public class Efx_EventCall : BaseEffect {
	public string eventID = string.Empty;
	public string param = string.Empty;
	
	protected override void onEffectPlay ()
	{		
		CLuaMain.getInstance().callEventDispatch( eventID , param );		
	}
}
