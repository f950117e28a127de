/*
 * Receives callbacks from the Android plugin's EventHandler and passes them on: the app-of-the-day
 * key goes to a button found by name, a Play Games sign-in updates the home screen and loads cloud
 * state slot 0, and loaded state goes to CloudManager.
 */
using AndroidPlugin;
using System;
using UnityEngine;

public class MyEventHandler : EventHandler
{
    public override void Zalrivia_onAsk4RateClickYes()
    {
    }
    public override void Zalrivia_onAsk4RateClickNeverAgain()
    {
    }
    public override void Zalrivia_onAsk4RateClickLater()
    {
    }
    public override void Zalrivia_AppOfTheDayReady(string key)
    {
        GameObject gOButton = GameObject.Find("NGUIButtonAppOfTheDayAndroid");
        if (gOButton != null)
        {
            gOButton.GetComponent<AppOfTheDay>().AppOfTheDayReady(key);
        }
    }
    public override void GameServices_onSignInFailed()
    {
    }
    public override void GameServices_onSignInSucceeded()
    {
        // An exception here is only logged, so the state load below still runs.
        try
        {
            HomeManager.Instance.switchPlayGames(true);
        }
        catch (Exception e)
        {
            Debug.LogError(e.ToString());
        }
        GameServices.AppState.load(0);
    }
    public override void GameServices_onStateConflict(int stateKey, string resolvedVersion, byte[] localData, byte[] serverData)
    {
        Debug.Log("Conflit");
        // Resolved in favour of localData; serverData is not used.
        GameServices.AppState.resolve(stateKey, resolvedVersion, localData);
    }
    public override void GameServices_onStateLoaded(int statusCode, int stateKey, byte[] data)
    {
        Debug.LogError("event handler : load cloud !!!!");
        CloudManager.Instance.dataReceived(data);
    }
}
