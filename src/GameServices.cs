/*
 * Holds the game's service providers in static fields, fills them in one call to Initialize and
 * hands them out through getters, each of which returns null until Initialize has run. Initialize
 * builds every provider, calls Awake on all of them and then Start on all of them in array order,
 * and finally builds the contexts.
 */
using BrataRen.ALDATIA;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Advertising;
using BrataRen.Framework.Services.Analytics;
using BrataRen.Framework.Services.AudioService;
using BrataRen.Framework.Services.Database;
using BrataRen.Framework.Services.GameBackend;
using BrataRen.Framework.Services.StoreSystem;

/// <summary>
/// Creates the game's service providers once and hands them out.
/// </summary>
public static class GameServices
{
    private static bool initialized;

    private static DataStore db;
    private static AppStore store;
    private static AdNetwork ads;
    private static AudioDevice audio;
    private static AnalyticsServer analytics;
    private static ChestService chest;
    private static TournamentService tournament;

    /// <summary>
    /// Returns whether the services were already initialized; the first call creates them (the DB
    /// first), wakes and starts them and builds the contexts.
    /// </summary>
    public static bool Initialize()
    {
        if (initialized)
        {
            return true;
        }
        // The flag is set before anything is built, so a call made from a provider's Awake or
        // Start returns true while the services are only partly set up.
        initialized = true;

        // The array order is the order of the Awake and Start calls, so DataStore loads its file
        // before the other providers wake. The ScoreManager is kept in no field, so no getter
        // returns it.
        IProvider[] providers =
        {
            db = new DataStore(),
            store = new AppStore(),
            ads = new AdNetwork(),
            audio = new AudioDevice(),
            analytics = new AnalyticsServer(),
            chest = new ChestService(),
            tournament = new TournamentService(new GameBackend()),
            new ScoreManager()
        };
        foreach (IProvider provider in providers)
        {
            provider.Awake();
        }
        foreach (IProvider provider in providers)
        {
            provider.Start();
        }

        // The contexts are built only after every provider has started.
        ContextInitializer.Initialize();
        return false;
    }

    public static DataStore GetDB() { return db; }

    public static IStore GetStore() { return store; }

    public static AdNetwork GetAdManager() { return ads; }

    public static AudioDevice GetAudioService() { return audio; }

    public static AnalyticsServer GetAnalyticsService() { return analytics; }

    public static ChestService GetChestService() { return chest; }

    public static TournamentService GetTournamentService() { return tournament; }
}
