/*
 * Drives the tournament screen. It has two leaderboard tabs, a footer with the player's own rank,
 * and a star progress slider. Rows are pooled objects created from the tournament service's cached
 * arrays. Each Present clears the old rows, refills them and subscribes to the leaderboard loaded,
 * loading and failed events. Those events switch between spinners, an eight-second timeout and
 * fail markers. The top or middle variant of each marker is chosen by whether the current
 * leaderboard is empty.
 */
using System;
using MenuSystem;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace BrataRen.ALDATIA
{
	public class TournamentPopup : Menu
	{
		public Button CloseTournament;
		public Button TournamentInfoButton;

		public Button TopListTabButton;
		public Button LastWeekTabButton;

		public Button SetNameButton;
		public Slider StarSlider;

		public GameObject loadingTop;
		public GameObject loadingMiddle;
		public GameObject loadingFooter;
		public GameObject failTop;
		public GameObject failMiddle;
		public GameObject failFooter;

		public GameObject leaderboardContainer;
		public GameObject leaderboardLastWeekContainer;
		public GameObject rankContainer;

		public ScrollRect leaderboardScroll;
		public ScrollRect leaderboardLastWeekScroll;
		public ScrollRect rankScroll;

		public GameObject footerInfo;
		public GameObject footerRank;

		/// <summary>
		/// Set when a loading spinner starts and cleared by Refresh, so a timeout that fires after
		/// the data has arrived shows no failure.
		/// </summary>
		private bool _timeOutCall;
		/// <summary>
		/// Starts at -1 so that the first SelectTab call always applies its visuals, whatever the
		/// index.
		/// </summary>
		private int _selectedTab = -1;
		/// <summary>
		/// On the first Prepare the cached boards are not drawn; only UiUtils.UpdateFlag runs.
		/// </summary>
		private bool _firstTime = true;

		private void Start()
		{
			CloseTournament.onClick.AddListener(onCloseButtonClicked);
			TournamentInfoButton.onClick.AddListener(OnTournamentInfoClicked);
			SetNameButton.onClick.AddListener(OnSetNameClicked);
			TopListTabButton.onClick.AddListener(OnTopListTabClicked);
			LastWeekTabButton.onClick.AddListener(OnLastWeekTabClicked);

			// Unity runs OnEnable before the first Start, so this call usually returns early
			// because tab 0 is already selected.
			SelectTab(0);
			StarSlider.value = CalculateStarSliderRatio();
		}

		private void OnEnable()
		{
			SelectTab(0);
			UiUtils.UpdateTournament();
			StarSlider.value = CalculateStarSliderRatio();
		}

		public void onCloseButtonClicked()
		{
			GameServices.GetAudioService().PlayEffect("uitap");

			AnalyticsUtils.SendUIEvent("close", "tournament_menu");

			_menuManager.Pop();
		}

		public void OnTournamentInfoClicked()
		{
			GameServices.GetAudioService().PlayEffect("uitap");

			AnalyticsUtils.SendUIEvent("tournament_info", "tournament_menu");

			_menuManager.PresentMenu(MenuType.TournamentInfoPopup);
		}

		public void OnSetNameClicked()
		{
			GameServices.GetAudioService().PlayEffect("uitap");

			AnalyticsUtils.SendUIEvent("set_name", "tournament_menu");

			_menuManager.PresentMenu(MenuType.NameChangePopup);
		}

		public void OnTopListTabClicked()
		{
			GameServices.GetAudioService().PlayEffect("uitap");

			AnalyticsUtils.SendUIEvent("top20", "tournament_menu");

			SelectTab(0);
		}

		public void OnLastWeekTabClicked()
		{
			AnalyticsUtils.SendUIEvent("last_week", "tournament_menu");

			SelectTab(1);
		}

		/// <summary>
		/// Calls for the tab that is already selected do nothing, so repeated clicks don't reapply
		/// colours.
		/// </summary>
		private void SelectTab(int index)
		{
			if (_selectedTab == index)
				return;

			_selectedTab = index;

			// The object two levels above each row container is what gets shown or hidden, so only
			// the selected board's view is visible.
			leaderboardContainer.transform.parent.parent.gameObject.SetActive(_selectedTab == 0);
			leaderboardLastWeekContainer.transform.parent.parent.gameObject.SetActive(_selectedTab == 1);

			// Child 1 of a tab button is shown only on the tab that is not selected.
			TopListTabButton.transform.GetChild(1).gameObject.SetActive(_selectedTab != 0);
			LastWeekTabButton.transform.GetChild(1).gameObject.SetActive(_selectedTab != 1);

			// The selected tab's label gets RGB (0, 105, 224)/255 and the other label is white.
			TopListTabButton.GetComponentInChildren<TextMeshProUGUI>().color = (_selectedTab == 0) ? new Color(0, 105.0f / 255.0f, 224.0f / 255.0f) : Color.white;
			LastWeekTabButton.GetComponentInChildren<TextMeshProUGUI>().color = (_selectedTab == 1) ? new Color(0, 105.0f / 255.0f, 224.0f / 255.0f) : Color.white;
		}

		internal override void Present(Action onComplete)
		{
			// Reset unsubscribes before Prepare subscribes, so presenting again never adds the
			// handlers twice. It also sends every existing row back to the pool.
			Reset();
			Prepare();
			onComplete();
		}

		private void Prepare()
		{
			if (_firstTime)
			{
				UiUtils.UpdateFlag ("_");

				_firstTime = false;
			}
			else
			{
				FillLeaderboards();
			}
				
			// The spinner and its timeout are started before subscribing. Refresh or Failed then
			// replace the spinner when the service reports back.
			Loading();
			GameEvents.OnLeaderboardLoaded += Refresh;
			GameEvents.OnLeaderboardLoading += Loading;
			GameEvents.OnLeaderboardFailed += Failed;

			base.OnMenuWillAppear();

            TutorialController.context.AddTrigger("chest_hunt_step2");
		}

		private void Reset()
		{
			GameEvents.OnLeaderboardLoaded -= Refresh;
			GameEvents.OnLeaderboardLoading -= Loading;
			GameEvents.OnLeaderboardFailed -= Failed;

			ClearLeaderboards();
		}

		private void FillUserRank()
		{
			TournamentUserData[] rankBoard = GameServices.GetTournamentService().GetRankLeaderBoard();
			for (int i = 0; i < rankBoard.Length; ++i)
			{
				CreateTournamentUserRow(rankBoard [i], rankContainer.transform);
			}
			// Each row is 64 units tall, so the container height is 64 times the row count.
			rankContainer.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 
				64 * rankBoard.Length);
			if (rankBoard.Length > 0)
				rankScroll.verticalNormalizedPosition = GetRankRatio(GameServices.GetTournamentService().GetRankLeaderBoardRank(), rankBoard.Length);
		}

		private void CreateTournamentUserRow(TournamentUserData data, Transform parent)
		{
			// Pooled rows may carry old data; Init clears them before filling. Passing false to
			// SetParent keeps the row's local layout values.
			GameObject newInfo = ObjectPool.GetInstance().GetObject("TournamentUserInfo");
			newInfo.SetActive(true);
			newInfo.transform.SetParent(parent, false);
			newInfo.GetComponent<TournamentUserInfoRow>().Init(data);
		}

		private float CalculateStarSliderRatio()
		{
			float tp = PlayerUtils.GetGame().player.stars;
			float slider = 0;
			// At or above the last badge limit the slider is simply full.
			if (tp >= Constants.TOURNAMENT_BADGE_STAR_LIMITS[Constants.TOURNAMENT_BADGE_STAR_LIMITS.Length - 1])
				slider = 1;
			else
			{
				// Each weight is the share of the slider given to one badge segment, used in the
				// same order as TOURNAMENT_BADGE_STAR_LIMITS.
				float[] diff = { 0.03f, 0.23f, 0.23F, 0.235f, 0.235f };
				float range = 0;
				float last = 0;
                for (int i = 0; i < Constants.TOURNAMENT_BADGE_STAR_LIMITS.Length; ++i)
				{
					range = Constants.TOURNAMENT_BADGE_STAR_LIMITS [i] - last;
					// Each segment adds the fraction of its star range the player has covered,
					// clamped to 0..1, times its weight. Stars halfway through the second segment
					// give 0.03 + 0.5*0.23 = 0.145.
					slider += Mathf.Min(Mathf.Max(0, tp - last), range) / range * diff [i];
					last = Constants.TOURNAMENT_BADGE_STAR_LIMITS [i];
				}
			}

			return slider;
		}

		private void Refresh()
		{
			_timeOutCall = false;
			// Clears any fail marker before the boards are rebuilt from the fresh data.
			SetFailImages(false, false);

			RemoveLoadingImages();
			ClearLeaderboards();
			FillLeaderboards();
		}

		private void Loading()
		{
			// With no rows yet, the middle and footer spinners fill the empty area. Otherwise a
			// small top spinner sits over the existing rows.
			bool isEmpty = GameServices.GetTournamentService().GetLeaderBoard().Length == 0;
			// SetFailImages also cancels and hides every spinner, so only the spinners started
			// below keep running.
			SetFailImages(false, isEmpty);

			if (isEmpty)
			{
				loadingTop.SetActive(false);
				loadingMiddle.SetActive(true);
				loadingFooter.SetActive(true);
				// One full turn every 1.5 seconds, repeated 999 times, lasting until
				// RemoveLoadingImages cancels it.
				LeanTween.rotateAround(loadingMiddle, Vector3.forward, -360, 1.5f).setRepeat(999);
				LeanTween.rotateAround(loadingFooter, Vector3.forward, -360, 1.5f).setRepeat(999);
			}
			else
			{
				loadingTop.SetActive(true);
				loadingMiddle.SetActive(false);
				loadingFooter.SetActive(false);
				LeanTween.rotateAround(loadingTop, Vector3.forward, -360, 1.5f).setRepeat(999);
			}

			_timeOutCall = true;
			// If no Refresh clears the flag within 8 seconds, OnTimeOut shows the fail marker that
			// fits the board's emptiness at that time.
			LeanTween.delayedCall(8f, OnTimeOut);
        }

		private void OnTimeOut()
		{
			if (_timeOutCall)
				SetFailImages(true, GameServices.GetTournamentService().GetLeaderBoard().Length == 0);
        }

		private void Failed()
		{
			// A reported failure always uses the middle and footer markers, whatever the board
			// holds.
			SetFailImages(true, true);
		}

		private void SetFailImages(bool isFailed, bool isLeaderboardEmpty)
		{
			RemoveLoadingImages();
			// Only one variant shows: the top marker when rows exist, the middle and footer
			// markers when the board is empty. With isFailed false, every marker is hidden.
			failTop.SetActive(isFailed && !isLeaderboardEmpty);
			failMiddle.SetActive(isFailed && isLeaderboardEmpty);
			failFooter.SetActive(isFailed && isLeaderboardEmpty);
		}

		private void RemoveLoadingImages()
		{
			LeanTween.cancel(loadingTop);
			LeanTween.cancel(loadingMiddle);
			LeanTween.cancel(loadingFooter);

			loadingTop.SetActive(false);
			loadingMiddle.SetActive(false);
			loadingFooter.SetActive(false);
		}

		private void FillLeaderboards()
		{
			TournamentUserData[] board = GameServices.GetTournamentService().GetLeaderBoard();
			TournamentUserData[] lastWeekBoard = GameServices.GetTournamentService().GetLastWeekLeaderBoard();
			int count = board.Length;
			for (int i = 0; i < count; ++i)
			{
				CreateTournamentUserRow(board [i], leaderboardContainer.transform);
			}

			int countLast = lastWeekBoard.Length;
			for (int i = 0; i < countLast; ++i)
			{
				CreateTournamentUserRow(lastWeekBoard [i], leaderboardLastWeekContainer.transform);
			}

			leaderboardContainer.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 
				64 * count);
			leaderboardLastWeekContainer.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 
				64 * countLast);

			// Players with enough stars see their own rank list in the footer; everyone else sees
			// the info footer.
			if (PlayerUtils.HaveEnoughStarForTournament())
			{
				footerInfo.SetActive(false);
				footerRank.SetActive(true);
				FillUserRank();
			}
			else
			{
				footerInfo.SetActive(true);
				footerRank.SetActive(false);
			}

			// Scrolls so the player's row is in view; skipped for an empty list.
			if (count > 0)
				leaderboardScroll.verticalNormalizedPosition = GetRankRatio(GameServices.GetTournamentService().GetLeaderBoardRank(), count);
			if (countLast > 0)
				leaderboardLastWeekScroll.verticalNormalizedPosition = GetRankRatio(GameServices.GetTournamentService().GetLastWeekLeaderBoardRank(), countLast);
		}

		private void ClearLeaderboards()
		{
			Transform child;

			// Index 0 is always taken. Unparenting the child lowers childCount so the loop ends,
			// and the object then goes back to the pool.
			while (leaderboardContainer.transform.childCount > 0)
			{
				child = leaderboardContainer.transform.GetChild(0);
				child.SetParent(null);
				ObjectPool.GetInstance().ReturnObject(child.gameObject);
			}

			while (leaderboardLastWeekContainer.transform.childCount > 0)
			{
				child = leaderboardLastWeekContainer.transform.GetChild(0);
				child.SetParent(null);
				ObjectPool.GetInstance().ReturnObject(child.gameObject);
			}

			while (rankContainer.transform.childCount > 0)
			{
				child = rankContainer.transform.GetChild(0);
				child.SetParent(null);
				ObjectPool.GetInstance().ReturnObject(child.gameObject);
			}
		}

		private float GetRankRatio(float rank, float total)
		{
			// Maps a 1-based rank to a ScrollRect position, where 1 is the top. Rank 1 of 20 gives
			// 1, rank 11 gives 0.5, and rank 20 gives 0.05.
			return 1 - (rank - 1) / total;
		}

		internal override void OnBackButtonClicked ()
		{
			base.OnBackButtonClicked ();

			onCloseButtonClicked ();
		}
	}
}
