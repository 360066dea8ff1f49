/*
 * Shows the player's result from last week's tournament: name, rank, star count and a badge, with
 * a rotating light if the rank is within the top count. It reads the player's last-week entry when
 * the menu is about to appear. If an entry exists, it also asks the tournament service to update
 * the profile data. Music is paused while the popup is up and resumed when it disappears.
 */
using System;
using MenuSystem;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace BrataRen.ALDATIA
{
	public class TournamentSummaryPopup : Menu
	{
		[SerializeField]
		private GameObject _light;

		[SerializeField]
		private TextMeshProUGUI _username;

		[SerializeField]
		private TextMeshProUGUI _rank;

		[SerializeField]
		private TextMeshProUGUI _starCount;

		[SerializeField]
		private Button _okButton;

		[SerializeField]
		private GameObject BadgePrefab;

		private TournamentUserData _player;

		private bool _isInTopList;

		private GameObject _badge;

		internal override void OnMenuWillAppear()
		{
			_player = GameServices.GetTournamentService().GetPlayerLastWeek();
			// A missing last-week entry counts as not in the top list, so no light is shown.
			_isInTopList = _player != null && _player.Rank <= Constants.TOURNAMENT_TOP_RANK_COUNT;
            
			_okButton.onClick.AddListener(OnClose);

			if (_player != null)
			{
				_username.text = PlayerUtils.GetGame().player.tournamentPlayerName;
				_rank.text = _player.Rank.ToString();
				_starCount.text = _player.StarCount.ToString();
				_badge = GameObject.Instantiate(BadgePrefab);
				// This position is set before parenting with worldPositionStays false. It
				// therefore becomes the badge's local offset, 135 units above the popup's origin.
				_badge.transform.position = new Vector3(0, 135, _badge.transform.position.z);
				_badge.transform.SetParent(transform, false);
				_badge.GetComponent<BadgeViewController>().Init(_player.Badge);

				GameServices.GetTournamentService().UpdatePlayerProfileData();
			}

			if (_isInTopList)
			{
				_light.SetActive(true);
				// The light makes one full turn every 40 seconds until OnMenuDidDisappear cancels
				// the tween.
				LeanTween.rotateAround(_light, Vector3.forward, -360, 40).setRepeat(999);
			}

			base.OnMenuWillAppear();

			GameServices.GetAudioService().PauseMusic();
			GameServices.GetAudioService().PlayEffect("tournamentscreen");
		}

		internal override void OnMenuDidDisappear()
		{
			// Uses the same flag as the setup, so the light is only stopped if it was started.
			if (_isInTopList)
			{
				_light.SetActive(false);
				LeanTween.cancel(_light);
			}

			base.OnMenuDidDisappear();

			GameServices.GetAudioService().PlayMusic();
		}

		internal override void Present(Action onComplete)
		{
			onComplete();
		}

		private void OnClose()
		{
			_menuManager.Pop();
        }

		internal override void OnBackButtonClicked ()
		{
			base.OnBackButtonClicked ();

			OnClose ();
		}
	}
}
