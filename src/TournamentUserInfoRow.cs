/*
 * Fills one pooled leaderboard row with a user's rank, name and star count. It highlights the row
 * for the current player and adds a new badge built from the prefab. Init clears the row's
 * previous content first, including destroying the badge from its last use.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class TournamentUserInfoRow : MonoBehaviour
{
	public GameObject rank;
	public GameObject username;
	public GameObject BadgePrefab;
    public GameObject starCount;
	public GameObject coloredBackground;

	private GameObject _badge;

	public void Init(TournamentUserData data)
	{
		// Rows come back from the pool, so Reset empties the texts and destroys the earlier badge
		// before new data is written.
		Reset();

		rank.GetComponent<TextMeshProUGUI>().text = data.Rank.ToString();
		username.GetComponent<TextMeshProUGUI>().text = data.Username;
        starCount.GetComponent<TextMeshProUGUI>().text = data.StarCount.ToString();
		coloredBackground.SetActive(data.IsItMe);

		_badge = Instantiate(BadgePrefab);
		_badge.GetComponent<BrataRen.ALDATIA.BadgeViewController>().Init(data.Badge);
		// Set before parenting with worldPositionStays false, so it becomes the badge's local
		// offset, 225 units left of the row's origin.
		_badge.transform.position = new Vector3(-225, 0, 0);
		_badge.transform.SetParent(transform, false);
	}

	private void Reset()
	{
		rank.GetComponent<TextMeshProUGUI>().text = string.Empty;
		username.GetComponent<TextMeshProUGUI>().text = string.Empty;
		starCount.GetComponent<TextMeshProUGUI>().text = string.Empty;
		coloredBackground.SetActive(false);

		Destroy(_badge);
	}
}
