/// <summary>
/// Local storage keys. The comments group them into server-fetched values and local-only values.
/// </summary>
public enum LocalDataType
{
    // step 1 - Get data from server
    uid = 0,
    SelectedTableSkill = 1,
    BestKill = 2,
    TestPlayerSkill = 3,
    TimeShowNews = 4,
    // end

    // step 2 - store data to local
    ServerIDSelected = 5,
    ServerHostSelected = 6,
    ServerPortSelected = 7,
    ServerZoneSelected = 8,
}
