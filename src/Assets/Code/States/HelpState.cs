/*
 * Shows a help screen whose only control is a Back button leading to a new BeginState; StateUpdate
 * does nothing.
 */
using System;
using UnityEngine;

using Random = UnityEngine.Random; 
using GooglePlayGames;                    
using GooglePlayGames.BasicApi;
using Assets.Code.States;
using Assets.Code.Interfaces;

namespace Assets.Code.States
{
	public class HelpState : IStateBase 
	{
		StateManager manager;
		
		public HelpState(StateManager managerRef)
		{
			manager = managerRef;
			Debug.Log("bestHELP EVER");
		}
		
		public void StateUpdate()
		{
			
		}
		
		public void ShowIt()
		{
			if ( GUI.Button(new Rect(10, 10, 150, 100), "Back"))
			{
				manager.SwitchState(new BeginState(manager));
			}
		}
	}
}
