// Stands in for the event handler base class of the publisher's Android plugin (Zalrivia plugin with its Google
// Play Games part). Global namespace: MyEventHandler has `using System;`, where an AndroidPlugin.EventHandler would
// clash with System.EventHandler. The plugin calls these on the handler given to AndroidPlugin.Plugin.setEventHandler.
public abstract class EventHandler
{
	public virtual void Zalrivia_onAsk4RateClickYes()
	{
	}
	public virtual void Zalrivia_onAsk4RateClickNeverAgain()
	{
	}
	public virtual void Zalrivia_onAsk4RateClickLater()
	{
	}
	public virtual void Zalrivia_AppOfTheDayReady(string key)
	{
	}
	public virtual void GameServices_onSignInFailed()
	{
	}
	public virtual void GameServices_onSignInSucceeded()
	{
	}
	public virtual void GameServices_onStateConflict(int stateKey, string resolvedVersion, byte[] localData, byte[] serverData)
	{
	}
	public virtual void GameServices_onStateLoaded(int statusCode, int stateKey, byte[] data)
	{
	}
}
