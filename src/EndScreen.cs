/*
 * Fills the result panel, reports the match outcome and the FTUE result-plate step, and on
 * Continue reloads scene 1, possibly after an interstitial ad. Continue skips the ad on the first
 * run and in one of four later runs. Otherwise it hooks the ad-closed and ad-failed events before
 * asking for an OnGameOver interstitial, and falls straight to AdComplete when no ad is shown.
 */
using PluginsIntegration;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class EndScreen : MonoBehaviour
{
    [SerializeField] private TMP_Text rank;
    [SerializeField] private TMP_Text kills;
    [SerializeField] private TMP_Text killedBy;
    [SerializeField] private TMP_Text size;

    public void Populate(int rank, int size, int kills, string killedBy)
    {
        this.rank.text = $"rank: {rank}";
        this.kills.text = $"kills: {kills}";
        this.size.text = $"size: {size}";
        // An empty or null killer name leaves the line blank.
        this.killedBy.text = string.IsNullOrEmpty(killedBy) ? "" : $"killed by\n{killedBy}";

        SendCustomData();
        CustomAnalytics.sendCustomFTUEEvent(CustomAnalytics.FTUE_RESULTPLATE_SHOWN);
    }

    private void SendCustomData()
    {
        // Rank and score are looked up by the local player's colour, so the manager's Ranks must
        // hold that colour.
        var player = LocalPlayerData.Instance.player.player;
        // Winning means the player's colour is the last one standing.
        var won = ColorBumpManager.Instance.Ranks[player.color] == 1;

        // deathReason is empty on a win, "kill" when the last fall followed a bump and "fall"
        // otherwise.
        GameEventSystem.EventManager.Send(new GameEventSystem.AnalyticsEventBuilder()
                                              .setTypeString("match_complete")
                                              .addData("reason", won ? "win" : "lose")
                                              .addData("score", player.color.Score)
                                              .addData("size", player.MaxScale)
                                              .addData("player_rank", ColorBumpManager.Instance.Ranks[player.color])
                                              .addData("winLose", won ? 1 : 0)
                                              .addData("deathReason", won ? "" : player.bumpedByPlayer ? "kill" : "fall")
                                              .build());
    }

    public void Continue()
    {
        CustomAnalytics.sendCustomFTUEEvent(CustomAnalytics.FTUE_RESTART_CLICKED);
        // Random.Range with ints excludes 4, so 0 comes up one time in four.
        if( LocalPlayerData.Instance.firstRunAdShown==false 
            || Random.Range( 0,4)==0 )
        {
            LocalPlayerData.Instance.firstRunAdShown=true;
            AdComplete();
            return;
        }
        
        // The handlers are static, and both end in AdComplete, which removes them and loads scene 1.
        IronSourceEvents.onInterstitialAdShowFailedEvent += InterstitialFailed;
        IronSourceEvents.onInterstitialAdClosedEvent += InterstitialShown;
        
        // A true result means the ad is showing and the hooked handlers will finish; otherwise
        // AdComplete runs now.
        if (IronSrcIntegration.instance && IronSrcIntegration.instance.showInterstitial(IronSrcIntegration.InterstitialPlacement.OnGameOver)) return;
        
        AdComplete();
    }

    private static void InterstitialShown()
    {
        Debug.Log("interstitial shown");
        CustomAnalytics.sendCustomFTUEEvent(CustomAnalytics.FTUE_INTERSTITIAL_SHOWN);
        AdComplete();
    }

    private static void InterstitialFailed(IronSourceError obj)
    {
        Debug.Log($"interstitial failed: {obj.getErrorCode()}: {obj.getDescription()}");
        AdComplete();
    }

    private static void AdComplete()
    {
        // Unhooking here keeps these static handlers from firing again for a later ad.
        IronSourceEvents.onInterstitialAdShowFailedEvent -= InterstitialFailed;
        IronSourceEvents.onInterstitialAdClosedEvent -= InterstitialShown;
        SceneManager.LoadScene(1);
    }
}
