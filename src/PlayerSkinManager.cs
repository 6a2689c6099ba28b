/// <summary>
/// Looks up a skin's config record by ID and hands it to a SkinAttributeHandler built for either an
/// offline PlayerController or a network PlayerControllerNetwork. Only one of the two player fields
/// is set, depending on which constructor ran.
/// </summary>
public class PlayerSkinManager
{
    #region Attribute

    private PlayerController pOffline;
    private PlayerControllerNetwork pOnline;

    private SkinAttributeHandler skinAttributeHandler;
    #endregion

    #region Constructor

    public PlayerSkinManager(PlayerController player)
    {
        pOffline = player;
        skinAttributeHandler = new SkinAttributeHandler(pOffline);
    }

    public PlayerSkinManager(PlayerControllerNetwork player)
    {
        pOnline = player;
        skinAttributeHandler = new SkinAttributeHandler(pOnline);
    }
    #endregion

    public void ApplySkin(int skinID)
    {
        if (skinAttributeHandler == null)
        {
            UnityEngine.Debug.LogError("Not Initialized SkinAttributeHandler yet");
            return;
        }
        
        ConfigSkinRecord skinRecord = null;

        skinRecord = SGConfigManager.configSkin.GetSkinByID(skinID);

        // A null record leaves the car unchanged.
        if (skinRecord != null)
        {
            skinAttributeHandler.Apply(skinRecord);
        }
    }
}
