/*
 * Shows the stage range and star count for the player's tournament band. Before the popup appears
 * it works out a band number from the current stage, turns that band into a first and last stage,
 * and writes both into the texts. Closing, by button or back key, plays a tap sound, logs an event
 * and pops the menu.
 */
using System;
using MenuSystem;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace BrataRen.ALDATIA
{
	public class TournamentInfoPopup : Menu
	{
		public Button CloseTournamentInfo;
		public TextMeshProUGUI StageInfo;
		public TextMeshProUGUI StarCount;

		private void Start()
		{
			CloseTournamentInfo.onClick.AddListener(onCloseButtonClicked);
		}

		public void onCloseButtonClicked()
		{
			GameServices.GetAudioService().PlayEffect("uitap");

			AnalyticsUtils.SendUIEvent("close", "tournament_info_menu");

			_menuManager.Pop();
		}

		internal override void Present(Action onComplete)
		{
			onComplete();
		}

		internal override void OnMenuWillAppear()
		{
			int stage = PlayerUtils.GetCurrentStage();
			int TP = CalcUtils.CalculateTP(stage);
			// Bands grow in steps of Constants.TP_CONST, and band TP starts at TP_CONST times the
			// triangular number of TP-1. For TP=3 this gives minStage 3*TP_CONST and maxStage
			// 6*TP_CONST. For TP=1, minStage is 0, which the next check raises to 1.
			int minStage = TP * (TP - 1) * Constants.TP_CONST / 2;
			int maxStage = minStage + TP * Constants.TP_CONST;
			if (minStage == 0)
				minStage = 1;

			StageInfo.text = minStage.ToString () + "..." + maxStage.ToString ();
			StarCount.text = TP.ToString ();

			base.OnMenuWillAppear();
		}

		internal override void OnBackButtonClicked ()
		{
			base.OnBackButtonClicked ();

			onCloseButtonClicked ();
        }
    }
}
