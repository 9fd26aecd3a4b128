/*
 * Receives the Android plugin's callbacks and forwards the few the game uses, leaving the rest
 * empty. Sign-in results update the main menu's connection state, and a successful sign-in opens
 * the snapshot named "SNAPSHOT". The loaded snapshot's bytes go to CloudManager.snapshotLoaded,
 * which merges them with local progress.
 */
using AndroidPlugin;
using static AndroidPlugin.GameServices.Achievements;
using System.Collections.Generic;
using UnityEngine;

public class MyEventHandler : AndroidPlugin.EventHandler
{
	public override void Mmusia_onAsk4RateClickYes()
	{
	}
	
	public override void Mmusia_onAsk4RateClickNeverAgain()
	{
	}
	
	public override void Mmusia_onAsk4RateClickLater()
	{
	}

	public override void Mmusia_AppOfTheDayReady(string key)
	{
		// Uses Unity's object truth test, so the call is forwarded only while an AppOfTheDayU5
		// instance exists.
		if (AppOfTheDayU5.Instance)
		{
			AppOfTheDayU5.Instance.AppOfTheDayReady(key);
		}
	}

	public override void GameServices_onSignInFailed()
	{
		MainMenuUIEventHandler.Instance.SetGoogleConnection(false);
	}
	
	public override void GameServices_onSignInSucceeded()
	{
		MainMenuUIEventHandler.Instance.SetGoogleConnection(true);

		// The result of opening arrives later through GameServices_onSnapshotLoaded.
		AndroidPlugin.GameServices.Snapshots.open("SNAPSHOT");
	}
	
	public override void GameServices_onSignInCanceled()
	{
		MainMenuUIEventHandler.Instance.SetGoogleConnection(false);
	}
	
	public override void GameServices_onStateConflict(int stateKey, string resolvedVersion, byte[] localData, byte[] serverData)
	{
	}

	public override void GameServices_onStateLoaded(int statusCode, int stateKey, byte[] data)
	{
	}

	public override void GameServices_onAchievementsLoaded(int statusCode, List<Achievement> data)
	{
		
	}

	public override void Inapp_onBillingSupported(string yesNo)
	{

	}
	
	public override void Inapp_onProductDetails(List<AndroidPlugin.Inapp.ProductDetails> data)
	{

	}
	
	public override void Inapp_onPurchaseDetails(List<AndroidPlugin.Inapp.PurchaseDetails> data)
	{
	}
	
	public override void Inapp_onPurchase(AndroidPlugin.Inapp.PurchaseDetails data)
	{
	}

	public override void Adskit_onInterstitialAdClosed(int index)
	{

	}

	public override void Adskit_onInterstitialAdLoaded(int index)
	{

	}

	public override void GameServices_onSnapshotLoaded(byte[] data)
	{
		// data may be null when no snapshot exists, in which case snapshotLoaded uploads the local
		// progress.
		CloudManager.Instance.snapshotLoaded(data);
	}
}
