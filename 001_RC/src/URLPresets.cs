/// <summary>
/// Holds fixed address strings for App Store and Google Play app pages, including review pages,
/// plus Facebook pages, a forum page and two Everyplay video searches. All are static readonly, so
/// they are set once and can't be reassigned. The Everyplay strings carry URL-encoded JSON sort and
/// filter parameters, and contain the literal markers #n# and #txt#, which nothing in this class
/// replaces. Any substitution has to happen in the caller before the string is opened.
/// </summary>
public static class URLPresets {

	public static readonly string AppStore_ParkingMania = "https://itunes.apple.com/app/parking-mania-free/id466260931";
    public static readonly string AppStore_DeadAhead = "https://itunes.apple.com/app/dead-ahead/id594482571";
    public static readonly string AppStore_DeadAheadWarFare = "https://itunes.apple.com/app/dead-ahead-zombie-warfare/id1017311881";
    public static readonly string AppStore_Rate_RoverCraft = "https://itunes.apple.com/app/id881330346?action=write-review";

    public static readonly string GooglePlay_ParkingMania = "https://play.google.com/store/apps/details?id=com.zalrizo.parkingmaniafree.android.rowgplay";
    public static readonly string GooglePlay_DeadAhead = "https://play.google.com/store/apps/details?id=com.zalrizo.deadahead.rowgplay";
    public static readonly string GooglePlay_Rate_RoverCraft = "https://play.google.com/store/apps/details?id=com.torralio.rovercraft.mi";

    public static readonly string Facebook_Page_RoverCraft = "https://facebook.com/rovercraft";
    public static readonly string Facebook_Like_RoverCraft = "https://facebook.com/pages/RoverCraft/806308779381443";
    public static readonly string Forums_Page_RoverCraft = "http://forum.torralio.example/forums/8-RoverCraft";

    public static readonly string EveryplayDailyRequest = "https://everyplay.com/search?type=video&game_id=7584&sort=%7B%22metadata.location%22:%22desc%22%7D&flatten=false&filter=%7B%22metadata.location%22:%22Day:%20#n#%22%7D";

    public static readonly string EveryplayLevelRequest = "https://everyplay.com/search?type=video&game_id=7584&sort=%7B%22created_at%22%3A%22desc%22%7D&flatten=false&filter=%7B%22metadata.location%22%3A%22#txt#%22%7D";

}
