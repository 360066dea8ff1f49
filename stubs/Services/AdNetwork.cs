// Stand-in for the ad network SDK: records each request; shows no ad.
using System.Collections.Generic;
using BrataRen.Framework.Services;

namespace BrataRen.Framework.Services.Advertising;

public class AdNetwork : IProvider
{
    public readonly List<string> requests = new List<string>();

    public void Awake() { }
    public void Start() { }
    public void Destroy() { }

    public void SetBannerPosition(BannerPosition position) { requests.Add("banner_position:" + position); }
    public void HideBanner() { requests.Add("hide_banner"); }
    public void ShowInterstitial() { requests.Add("interstitial"); }
}
