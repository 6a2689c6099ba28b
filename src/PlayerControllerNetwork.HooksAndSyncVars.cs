/*
 * Connects the player car to the network: it reacts to synced score values, runs timed gameplay
 * callbacks, and moves data between client and server. Hook methods copy new assist and
 * kill-streak values into the UI, the analytics events and the shared ranking table. Timed methods
 * started with InvokeRepeating regenerate HP, tick the respawn countdown and batch bot state for
 * the server. Each Network* property stores its field through SetSyncVar with its own dirty bit.
 * Each CallCmd* method writes its arguments in the same order that the matching InvokeCmd*
 * dispatcher reads them on the server, so both sides must change together.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityStandardAssets.Vehicles.Car;
using UnityEngine.Networking;
using Prime31.ZestKit;
using System;
using DrabeNex;

public partial class PlayerControllerNetwork : BaseControllerNetwork
{

	#region Sync variable functions

	/// <summary>
	/// Runs when the assist count changes. It first stores the value, so the reads of countAssist
	/// below see the new number. The UI and analytics work runs only on the object tagged "Player",
	/// and analytics only once at least one assist exists.
	/// </summary>
	void HookCountAssist( ushort _countAssist )
	{
		// When this runs from inside the NetworkcountAssist setter, syncVarHookGuard is already
		// set, so this assignment stores the value without calling the hook again.
		NetworkcountAssist = _countAssist;		
		if( CompareTag( "Player" ) ) {

			// Update assist number in UI
			if( ManualSingletonMono<PlayerInfoUI>.Instance != null ) {
            
				ManualSingletonMono<PlayerInfoUI>.Instance.SetAssistNumber( countAssist );
			}

			// Post event assist number
			if( countAssist > 0 ) {
				// The KDA value is computed in int because the ushort counters are promoted, so it
				// can go below zero: 2 kills, 1 assist and 5 deaths give -2.
				OverloadAnalytics.Event action = OverloadAnalytics.Event.IN_GAME;
				OverloadAnalytics.AddCustomEvent( 
					action.ToString(), 
					OverloadAnalytics.Param.InGame.ASSIST.ToString(), 
					carName );
				OverloadAnalytics.AddCustomEvent( 
					OverloadAnalytics.Event.IN_GAME.ToString(),
					OverloadAnalytics.Param.InGame.KDA.ToString(),
					countKilled + countAssist - countDead );
			}
		}

		// Update assist count for rank display
		if( ManualSingletonMono<RankingInGame>.Instance.dictUserDetailInfo.ContainsKey( unetId ) ) {
			// Only players already in the ranking dictionary are updated; an unknown unetId is
			// skipped rather than added.
			ManualSingletonMono<RankingInGame>.Instance.dictUserDetailInfo[unetId].countAssist = countAssist;
		}
	}

	/// <summary>
	/// Stores the new streak first, so the ranking entry below receives the updated maxKillStreak.
	/// </summary>
	void HookMaxKillStreak( ushort _maxKillStreak )
	{
		NetworkmaxKillStreak = _maxKillStreak;

		// Update killstreak for rank display
		if( ManualSingletonMono<RankingInGame>.Instance.dictUserDetailInfo.ContainsKey( unetId ) ) {
			ManualSingletonMono<RankingInGame>.Instance.dictUserDetailInfo[unetId].maxKillstreak = maxKillStreak;
		}
	}
	#endregion

	#region Public functions


	/// <summary>
	/// Ends the damage buff by resetting the gunner, then hides both buff effects if they are
	/// assigned.
	/// </summary>
	void InvokeDisableBuffDamage()
	{
		carProps.gunner.OnResetBuffDamageItem();
		if( carProps.meshParticle != null ) {
			carProps.meshParticle.SetActive( false );
		}
		if( carProps.highDamage != null ) {
			carProps.highDamage.SetActive( false );
		}
	}

	/// <summary>
	/// Starts regeneration by method name: the first tick comes after 5 seconds, then one every
	/// intervalRegen seconds. Renaming InvokeAutoRegenHP stops this without any compile error.
	/// </summary>
	public void AutoRegenHP( float intervalRegen )
	{

		InvokeRepeating( "InvokeAutoRegenHP", 5f, intervalRegen );
	}

	/// <summary>
	/// Adds autoRegenHP, then clamps the HP to between 0 and maxHP. With 95 HP, a regen of 10 and a
	/// max of 100, the sum 105 is stored as 100. A dead car gets no HP.
	/// </summary>
	void InvokeAutoRegenHP()
	{
		if( !carProps.IsDie ) {
			NetworkcurrentHP = ( short ) ( currentHP + carProps.autoRegenHP );
			NetworkcurrentHP = ( short ) Mathf.Clamp( currentHP, 0, maxHP );
			// The clamped value is pushed to clients through the RPC as well as through the sync
			// var.
			CallRpcUpdateHP( currentHP );
		}
	}

	/// <summary>
	/// Ends the shield: damage is accepted again, so SendHitDamage stops discarding damage, and
	/// Guard returns to 0.
	/// </summary>
	void InvokeHideShield()
	{
		canTakeDamage = true;
		carProps.shield.SetActive( false );
		Guard = 0;
	}

	/// <summary>
	/// Runs only on the local player while a bot manager exists. It gathers one entry per living
	/// bot into twelve parallel lists, then sends them as one JSON string through
	/// CallCmdUpdateSyncData. Every list gains exactly one item per bot that is not skipped, so
	/// index k refers to the same bot in all of them.
	/// </summary>
	void IvkSyncBotData()
	{
		if( BotUnetManager.Instance != null && isLocalPlayer ) {
			List<int> _ids = new List<int>();
			List<short> _damages = new List<short>();
			List<uint> _lastHitIds = new List<uint>();
			List<double> _posX = new List<double>();
			List<double> _posY = new List<double>();
			List<double> _posZ = new List<double>();
			List<double> _rotX = new List<double>();
			List<double> _rotY = new List<double>();
			List<double> _rotZ = new List<double>();
			List<double> _velocityX = new List<double>();
			List<double> _velocityY = new List<double>();
			List<double> _velocityZ = new List<double>();

			for( int idx = 0; idx < BotUnetManager.Instance.listBotCarController.Count; idx++ ) {
				var element = BotUnetManager.Instance.listBotCarController[idx];
				// Dead bots are skipped before anything is added, which keeps the parallel lists
				// the same length.
				if( element.carProps.IsDie ) {
					continue;
				}

				// The index is added even when the lookup returns -1; only the damage entry is
				// guarded against it.
				int botIdx = BotUnetManager.Instance.GetBotIndexByUnetID( element.id );
				_ids.Add( botIdx );

				// Damage is sent only for a bot whose index is still inside listBotCurHP.
				// Otherwise 0 and hit id 0 are sent. In both cases the bot's totalDamage is
				// cleared, so damage on a bot with no valid index is dropped.
				if( element.totalDamage > 0 ) {

					// Check if bot is destroyed from previous time
					if( botIdx != -1 && botIdx < BotUnetManager.Instance.listBotCurHP.Count ) {
						_damages.Add( element.totalDamage );
						_lastHitIds.Add( element.lastHitId );
					} else {
						_damages.Add( 0 );
						_lastHitIds.Add( 0 );
					}
					element.totalDamage = 0;
				} else {
					_damages.Add( 0 );
					_lastHitIds.Add( 0 );
				}

				// Position, rotation and velocity are rounded to one decimal to shorten the JSON,
				// so 12.34 becomes 12.3. Rotation is sent as Euler angles in degrees.
				_posX.Add( Math.Round( element.transform.position.x, 1 ) );
				_posY.Add( Math.Round( element.transform.position.y, 1 ) );
				_posZ.Add( Math.Round( element.transform.position.z, 1 ) );

				_rotX.Add( Math.Round( element.transform.rotation.eulerAngles.x, 1 ) );
				_rotY.Add( Math.Round( element.transform.rotation.eulerAngles.y, 1 ) );
				_rotZ.Add( Math.Round( element.transform.rotation.eulerAngles.z, 1 ) );

				// Check if bot has velocity
				if( element.GetComponent<Rigidbody>() != null ) {
					Rigidbody _rigidbody = element.GetComponent<Rigidbody>();
					_velocityX.Add( Math.Round( _rigidbody.velocity.x, 1 ) );
					_velocityY.Add( Math.Round( _rigidbody.velocity.y, 1 ) );
					_velocityZ.Add( Math.Round( _rigidbody.velocity.z, 1 ) );
				} else {
					_velocityX.Add( 0 );
					_velocityY.Add( 0 );
					_velocityZ.Add( 0 );
				}
			}
         
			// When no living bots exist, no command is sent at all.
			if( _ids.Count > 0 ) {
				CallCmdUpdateSyncData(
					new UnetDefineData.UpdateSyncBotData( _ids, _damages,
						_lastHitIds, _posX, _posY, _posZ, _rotX, _rotY, _rotZ,
						_velocityX, _velocityY, _velocityZ ).ParseToJsonString() );
			}
		}
	}

	/// <summary>
	/// Damage gathered while canTakeDamage is false is discarded. Otherwise any positive total is
	/// sent to the server with the last attacker's net id and then reset. While the car is dead the
	/// total is kept, not sent.
	/// </summary>
	void SendHitDamage()
	{
		if( canTakeDamage == false ) {
			totalDamage = 0;
		}
		if( totalDamage > 0 && !carProps.IsDie ) {
			CallCmdSendDamage( totalDamage, lastHitNetId );

			totalDamage = 0;
		}
	}

	void SendHeartBeat()
	{
		// CallCmdUpdateHeartBeat logs an error without an active client, so the check avoids that
		// log when the client is not running.
		if( NetworkClient.active ) {
			CallCmdUpdateHeartBeat();
		}
	}

	/// <summary>
	/// Does nothing once the game has ended. If the killer is known, the camera follows the killer
	/// and the main HUD is hidden. In every case the respawn countdown is reset and ticks once per
	/// second, starting at once.
	/// </summary>
	void SwitchCameraToKiller()
	{
		if( MainGameObserver.Instance.isEndGame )
			return;

		if( killerTrans != null ) {
			mainCamSmoothFollow.Target = killerTrans;
			mainCamSmoothFollow.enabled = true;
			ManualSingletonMono<MainUI>.Instance.hudMainGame.SetActive( false );
		}

		ManualSingletonMono<MainGameNotification>.Instance.countTimeRespawn = 0;
		ManualSingletonMono<MainGameNotification>.Instance.DownFillRespawn( carProps.decreaseRespawnTime );
		InvokeRepeating( "CountdownRespawn", 0f, 1f );
	}

	/// <summary>
	/// Per-second tick started by SwitchCameraToKiller, passing this car's respawn time reduction.
	/// </summary>
	void CountdownRespawn()
	{
		ManualSingletonMono<MainGameNotification>.Instance.CountTimeRespawn( carProps.decreaseRespawnTime );
	}

	/// <summary>
	/// Respawn is decided on the server, so this only sends the command.
	/// </summary>
	public void RespawnPlayer()
	{
		CallCmdRespawnPlayer();
	}

	void SetLookAtCam()
	{
		if( carProps.camTarget != null ) {
			// Turns aimTarget toward the camera target, but only when carProps has one.
			aimTarget.LookAt( carProps.camTarget.transform.position );
		}
	}

	/// <summary>
	/// Copies the sprite from child i of cameraCanvas onto the first child of nicknameTrans. Only i
	/// from 0 to 2 changes the icon; 3 or more does nothing. On the local player the sprite is set
	/// but its object is not shown.
	/// </summary>
	public void SetRankIcon( int i )
	{

		if( carProps.cameraCanvas != null && carProps.nicknameTrans != null && i < 3 ) {
			carProps.nicknameTrans.GetChild( 0 ).GetComponent<UnityEngine.UI.Image>().sprite = carProps.cameraCanvas.transform.GetChild( i ).GetComponent<UnityEngine.UI.Image>().sprite;
			if( !isLocalPlayer ) {
				carProps.nicknameTrans.GetChild( 0 ).gameObject.SetActive( true );
			}
		}
	}

	public void HideRankIcon()
	{
		if( carProps.nicknameTrans != null ) {
			carProps.nicknameTrans.GetChild( 0 ).gameObject.SetActive( false );
		}
	}

	/// <summary>
	/// Stores the synced nickname and copies it into carProps. The label is shown only for other
	/// players, and only when the name is not empty.
	/// </summary>
	void SetNickName( string _nickname )
	{
		NetworknickName = _nickname;
		carProps.nickname = nickName;
		if( nickName != string.Empty && !isLocalPlayer && carProps.nicknameTrans != null ) {
			carProps.nicknameTrans.GetComponent<UnityEngine.UI.Text>().text = nickName;
		}
	}

	/// <summary>
	/// The support skill is added and the skill manager applied before it is set as the support
	/// skill; keep this order.
	/// </summary>
	void SetSkillSupport()
	{
		carProps.skillManager.AddSupportSkillByID( idSkillSupport, this.gameObject );
		carProps.skillManager.Apply();
		carProps.skillManager.SetSupportSkillByID( idSkillSupport, this.gameObject );
	}

	/// <summary>
	/// The skin ID index is rebuilt before the lookup. If the skin or its texture cannot be found,
	/// nothing changes. Otherwise one texture goes on the body, the four main wheels, the extra
	/// rear wheels, the parts that turn with the wheels, and only the gun meshes whose name
	/// contains "_skin".
	/// </summary>
	void SetSkin()
	{
		SGConfigManager.configSkin.RebuildSkinID();
		ConfigSkinRecord skin = SGConfigManager.configSkin.GetSkinByID( skinId );
		if( skin != null ) {
			carProps.skinTexture = SpriteRepository.GetSkinTexture( skin.skinBody );
			if( carProps.skinTexture != null ) {

				// Set meshes tesxture
				carProps.bodyMesh.material.SetTexture( "_MainTex", carProps.skinTexture );
				carController.FrontLeftWheelTransform.GetComponent<MeshRenderer>().material.SetTexture( "_MainTex", carProps.skinTexture );
				carController.FrontRightWheelTransform.GetComponent<MeshRenderer>().material.SetTexture( "_MainTex", carProps.skinTexture );
				carController.RearLeftWheelTransform.GetComponent<MeshRenderer>().material.SetTexture( "_MainTex", carProps.skinTexture );
				carController.RearRightWheelTransform.GetComponent<MeshRenderer>().material.SetTexture( "_MainTex", carProps.skinTexture );
				for( int i = 0; i < carController.ExtraRearWheelsTransform.Length; i++ ) {
					carController.ExtraRearWheelsTransform[i].GetComponent<MeshRenderer>().material.SetTexture( "_MainTex", carProps.skinTexture );
				}
				for( int i = 0; i < carController.ExtraRotateTransformByWheel.Length; i++ ) {
					carController.ExtraRotateTransformByWheel[i].GetComponent<MeshRenderer>().material.SetTexture( "_MainTex", carProps.skinTexture );
				}
				for( int i = 0; i < carProps.listGunMesh.Count; i++ ) {
					if( carProps.listGunMesh[i].name.Contains( "_skin" ) ) {
						carProps.listGunMesh[i].material.SetTexture( "_MainTex", carProps.skinTexture );
					}
				}
				// Post event owning skin 
				if( skin.skinName != string.Empty && isLocalPlayer ) {
					OverloadAnalytics.AddCustomEvent(
						OverloadAnalytics.Event.START_GAME.ToString(),
						OverloadAnalytics.Param.StartGame.SKIN.ToString(),
						carName + "-" + skin.skinName );
				}
			}
		}
	}
	#endregion

	#region Automatic-Generation

	// used for backwards compatibility in player code
	void UNetVersion()
	{
	}

	/// <summary>
	/// Getter returns the field. The setter passes the value to SetSyncVar with this property's
	/// dirty bit, so a change is sent in the next state update. Each property below owns a
	/// different power of two, doubling from 64u here up to 67108864u for maxKillStreak.
	/// </summary>
	public string NetworkuserID
	{
		get
		{
			return userID;
		}
		[param: In]
		set
		{
			// Dirty bit 64u is bit 6; every Network* setter must use its own bit, or two values
			// would share one dirty flag.
			SetSyncVar<string>( value, ref userID, 64u );
		}
	}

	public ushort Networklevel
	{
		get
		{
			return level;
		}
		[param: In]
		set
		{
			SetSyncVar<ushort>( value, ref level, 128u );
		}
	}

	public string NetworknickName
	{
		get
		{
			return nickName;
		}
		[param: In]
		set
		{
			SetSyncVar<string>( value, ref nickName, 256u );
		}
	}

	public ushort NetworkidSkillSupport
	{
		get
		{
			return idSkillSupport;
		}
		[param: In]
		set
		{
			SetSyncVar<ushort>( value, ref idSkillSupport, 512u );
		}
	}

	public int NetworkskinId
	{
		get
		{
			return skinId;
		}
		[param: In]
		set
		{
			SetSyncVar<int>( value, ref skinId, 1024u );
		}
	}

	public int NetworkcarId
	{
		get
		{
			return carId;
		}
		[param: In]
		set
		{
			SetSyncVar<int>( value, ref carId, 2048u );
		}
	}

	public short NetworkidxPlayerPrefab
	{
		get
		{
			return idxPlayerPrefab;
		}
		[param: In]
		set
		{
			SetSyncVar<short>( value, ref idxPlayerPrefab, 4096u );
		}
	}

	public uint NetworktargetId
	{
		get
		{
			return targetId;
		}
		[param: In]
		set
		{
			SetSyncVar<uint>( value, ref targetId, 8192u );
		}
	}

	public string NetworkstrSkills
	{
		get
		{
			return strSkills;
		}
		[param: In]
		set
		{
			SetSyncVar<string>( value, ref strSkills, 16384u );
		}
	}

	public string NetworkstrCarChips
	{
		get
		{
			return strCarChips;
		}
		[param: In]
		set
		{
			SetSyncVar<string>( value, ref strCarChips, 32768u );
		}
	}

	public byte Networkstamina
	{
		get
		{
			return stamina;
		}
		[param: In]
		set
		{
			SetSyncVar<byte>( value, ref stamina, 65536u );
		}
	}

	public short NetworkreconnectMaxHP
	{
		get
		{
			return reconnectMaxHP;
		}
		[param: In]
		set
		{
			SetSyncVar<short>( value, ref reconnectMaxHP, 131072u );
		}
	}

	public short NetworkreconnectCurrentHP
	{
		get
		{
			return reconnectCurrentHP;
		}
		[param: In]
		set
		{
			SetSyncVar<short>( value, ref reconnectCurrentHP, 262144u );
		}
	}

	public Vector3 NetworkreconnectPos
	{
		get
		{
			return reconnectPos;
		}
		[param: In]
		set
		{
			SetSyncVar<Vector3>( value, ref reconnectPos, 524288u );
		}
	}

	public Vector3 NetworkreconnectRot
	{
		get
		{
			return reconnectRot;
		}
		[param: In]
		set
		{
			SetSyncVar<Vector3>( value, ref reconnectRot, 1048576u );
		}
	}

	public bool NetworkisRespawing
	{
		get
		{
			return isRespawing;
		}
		[param: In]
		set
		{
			SetSyncVar<bool>( value, ref isRespawing, 2097152u );
		}
	}

	public float NetworktimeElapsedFromServer
	{
		get
		{
			return timeElapsedFromServer;
		}
		[param: In]
		set
		{
			SetSyncVar<float>( value, ref timeElapsedFromServer, 4194304u );
		}
	}

	/// <summary>
	/// The four score setters add a hook. On a host, where the local client runs inside the server,
	/// the hook is called before the value is stored. syncVarHookGuard stops a hook that assigns
	/// this property again from calling itself.
	/// </summary>
	public ushort NetworkcountKilled
	{
		get
		{
			return countKilled;
		}
		[param: In]
		set
		{
			ushort num = value;
			ref ushort reference = ref countKilled;
			uint dirtyBit = 8388608u;
			// The guard is set before the hook and cleared after it, so an assignment inside
			// HookCountKilled only stores the value.
			if( NetworkServer.localClientActive && !base.syncVarHookGuard )
			{
				base.syncVarHookGuard = true;
				HookCountKilled( value );
				base.syncVarHookGuard = false;
			}
			SetSyncVar<ushort>( num, ref reference, dirtyBit );
		}
	}

	public ushort NetworkcountDead
	{
		get
		{
			return countDead;
		}
		[param: In]
		set
		{
			ushort num = value;
			ref ushort reference = ref countDead;
			uint dirtyBit = 16777216u;
			if( NetworkServer.localClientActive && !base.syncVarHookGuard )
			{
				base.syncVarHookGuard = true;
				HookCountDead( value );
				base.syncVarHookGuard = false;
			}
			SetSyncVar<ushort>( num, ref reference, dirtyBit );
		}
	}

	public ushort NetworkcountAssist
	{
		get
		{
			return countAssist;
		}
		[param: In]
		set
		{
			ushort num = value;
			ref ushort reference = ref countAssist;
			uint dirtyBit = 33554432u;
			if( NetworkServer.localClientActive && !base.syncVarHookGuard )
			{
				base.syncVarHookGuard = true;
				HookCountAssist( value );
				base.syncVarHookGuard = false;
			}
			SetSyncVar<ushort>( num, ref reference, dirtyBit );
		}
	}

	public ushort NetworkmaxKillStreak
	{
		get
		{
			return maxKillStreak;
		}
		[param: In]
		set
		{
			ushort num = value;
			ref ushort reference = ref maxKillStreak;
			uint dirtyBit = 67108864u;
			if( NetworkServer.localClientActive && !base.syncVarHookGuard )
			{
				base.syncVarHookGuard = true;
				HookMaxKillStreak( value );
				base.syncVarHookGuard = false;
			}
			SetSyncVar<ushort>( num, ref reference, dirtyBit );
		}
	}

	/// <summary>
	/// Runs on the client when a SyncList update for syncWeaponsItem arrives and passes the message
	/// to the list. On a non-client it logs an error and returns.
	/// </summary>
	protected static void InvokeSyncListsyncWeaponsItem( NetworkBehaviour obj, NetworkReader reader )
	{
		if( !NetworkClient.active )
		{
			Debug.LogError( "SyncList syncWeaponsItem called on server." );
			return;
		}
		( ( PlayerControllerNetwork )obj ).syncWeaponsItem.HandleMsg( reader );
	}

	/// <summary>
	/// Each InvokeCmd* dispatcher runs on the server. It refuses to run without an active server,
	/// then reads the arguments in the exact order the matching CallCmd* wrote them and calls the
	/// command on this object.
	/// </summary>
	protected static void InvokeCmdCmdUseSpecialSkill( NetworkBehaviour obj, NetworkReader reader )
	{
		if( !NetworkServer.active )
		{
			Debug.LogError( "Command CmdUseSpecialSkill called on client." );
			return;
		}
		( ( PlayerControllerNetwork )obj ).CmdUseSpecialSkill( reader.ReadPackedUInt32() );
	}

	protected static void InvokeCmdCmdFireWeaponItem( NetworkBehaviour obj, NetworkReader reader )
	{
		if( !NetworkServer.active )
		{
			Debug.LogError( "Command CmdFireWeaponItem called on client." );
			return;
		}
		( ( PlayerControllerNetwork )obj ).CmdFireWeaponItem( ( byte )reader.ReadPackedUInt32(), reader.ReadPackedUInt32(), reader.ReadVector3(), Unity.GeneratedNetworkCode._ReadCompressedRotation_None( reader ) );
	}

	protected static void InvokeCmdCmdSendDamage( NetworkBehaviour obj, NetworkReader reader )
	{
		if( !NetworkServer.active )
		{
			Debug.LogError( "Command CmdSendDamage called on client." );
			return;
		}
		( ( PlayerControllerNetwork )obj ).CmdSendDamage( ( short )reader.ReadPackedUInt32(), reader.ReadPackedUInt32() );
	}

	protected static void InvokeCmdCmdUpdateTargetId( NetworkBehaviour obj, NetworkReader reader )
	{
		if( !NetworkServer.active )
		{
			Debug.LogError( "Command CmdUpdateTargetId called on client." );
			return;
		}
		( ( PlayerControllerNetwork )obj ).CmdUpdateTargetId( reader.ReadPackedUInt32() );
	}

	protected static void InvokeCmdCmdUpdateHP( NetworkBehaviour obj, NetworkReader reader )
	{
		if( !NetworkServer.active )
		{
			Debug.LogError( "Command CmdUpdateHP called on client." );
			return;
		}
		( ( PlayerControllerNetwork )obj ).CmdUpdateHP( ( short )reader.ReadPackedUInt32() );
	}

	protected static void InvokeCmdCmdHealHP( NetworkBehaviour obj, NetworkReader reader )
	{
		if( !NetworkServer.active )
		{
			Debug.LogError( "Command CmdHealHP called on client." );
			return;
		}
		( ( PlayerControllerNetwork )obj ).CmdHealHP( reader.ReadPackedUInt32(), ( short )reader.ReadPackedUInt32() );
	}

	protected static void InvokeCmdCmdUpdateGuard( NetworkBehaviour obj, NetworkReader reader )
	{
		if( !NetworkServer.active )
		{
			Debug.LogError( "Command CmdUpdateGuard called on client." );
			return;
		}
		( ( PlayerControllerNetwork )obj ).CmdUpdateGuard( reader.ReadBoolean() );
	}

	protected static void InvokeCmdCmdTakeForceImpact( NetworkBehaviour obj, NetworkReader reader )
	{
		if( !NetworkServer.active )
		{
			Debug.LogError( "Command CmdTakeForceImpact called on client." );
			return;
		}
		( ( PlayerControllerNetwork )obj ).CmdTakeForceImpact( ( short )reader.ReadPackedUInt32(), reader.ReadVector3(), ( float )reader.ReadSingle(), ( float )reader.ReadSingle(), reader.ReadPackedUInt32() );
	}

	protected static void InvokeCmdCmdAddItemToList( NetworkBehaviour obj, NetworkReader reader )
	{
		if( !NetworkServer.active )
		{
			Debug.LogError( "Command CmdAddItemToList called on client." );
			return;
		}
		( ( PlayerControllerNetwork )obj ).CmdAddItemToList( ( int )reader.ReadPackedUInt32(), ( int )reader.ReadPackedUInt32(), reader.ReadString() );
	}

	protected static void InvokeCmdCmdAddGunWeaponItem( NetworkBehaviour obj, NetworkReader reader )
	{
		if( !NetworkServer.active )
		{
			Debug.LogError( "Command CmdAddGunWeaponItem called on client." );
			return;
		}
		( ( PlayerControllerNetwork )obj ).CmdAddGunWeaponItem( ( short )reader.ReadPackedUInt32(), reader.ReadPackedUInt32() );
	}

	protected static void InvokeCmdCmdGetSupportItem( NetworkBehaviour obj, NetworkReader reader )
	{
		if( !NetworkServer.active )
		{
			Debug.LogError( "Command CmdGetSupportItem called on client." );
			return;
		}
		( ( PlayerControllerNetwork )obj ).CmdGetSupportItem( ( short )reader.ReadPackedUInt32(), reader.ReadPackedUInt32() );
	}

	protected static void InvokeCmdCmdDestroyItem( NetworkBehaviour obj, NetworkReader reader )
	{
		if( !NetworkServer.active )
		{
			Debug.LogError( "Command CmdDestroyItem called on client." );
			return;
		}
		( ( PlayerControllerNetwork )obj ).CmdDestroyItem( reader.ReadPackedUInt32() );
	}

	protected static void InvokeCmdCmdUseActiveSkill( NetworkBehaviour obj, NetworkReader reader )
	{
		if( !NetworkServer.active )
		{
			Debug.LogError( "Command CmdUseActiveSkill called on client." );
			return;
		}
		( ( PlayerControllerNetwork )obj ).CmdUseActiveSkill( reader.ReadBoolean() );
	}

	protected static void InvokeCmdCmdRespawnPlayer( NetworkBehaviour obj, NetworkReader reader )
	{
		if( !NetworkServer.active )
		{
			Debug.LogError( "Command CmdRespawnPlayer called on client." );
			return;
		}
		( ( PlayerControllerNetwork )obj ).CmdRespawnPlayer();
	}

	protected static void InvokeCmdCmdUpdateHeartBeat( NetworkBehaviour obj, NetworkReader reader )
	{
		if( !NetworkServer.active )
		{
			Debug.LogError( "Command CmdUpdateHeartBeat called on client." );
			return;
		}
		( ( PlayerControllerNetwork )obj ).CmdUpdateHeartBeat();
	}

	protected static void InvokeCmdCmdShowEmoticon( NetworkBehaviour obj, NetworkReader reader )
	{
		if( !NetworkServer.active )
		{
			Debug.LogError( "Command CmdShowEmoticon called on client." );
			return;
		}
		( ( PlayerControllerNetwork )obj ).CmdShowEmoticon( ( int )reader.ReadPackedUInt32() );
	}

	protected static void InvokeCmdCmdSendNotification( NetworkBehaviour obj, NetworkReader reader )
	{
		if( !NetworkServer.active )
		{
			Debug.LogError( "Command CmdSendNotification called on client." );
			return;
		}
		( ( PlayerControllerNetwork )obj ).CmdSendNotification( ( byte )reader.ReadPackedUInt32(), reader.ReadPackedUInt32() );
	}

	protected static void InvokeCmdCmdUpdateSyncData( NetworkBehaviour obj, NetworkReader reader )
	{
		if( !NetworkServer.active )
		{
			Debug.LogError( "Command CmdUpdateSyncData called on client." );
			return;
		}
		( ( PlayerControllerNetwork )obj ).CmdUpdateSyncData( reader.ReadString() );
	}
	/// <summary>
	/// Each CallCmd* refuses to run without an active client. On a host it calls the command
	/// directly instead of sending it. Otherwise it writes two header values, the command hash,
	/// this object's netId and the arguments, then sends on channel 0.
	/// </summary>
	public void CallCmdUseSpecialSkill( uint _targetId )
	{
		if( !NetworkClient.active )
		{
			Debug.LogError( "Command function CmdUseSpecialSkill called on server." );
			return;
		}
		if( isServer )
		{
			CmdUseSpecialSkill(_targetId);
			return;
		}
		NetworkWriter networkWriter = new NetworkWriter();
		networkWriter.Write( ( short )0 );
		networkWriter.Write( ( short )5 );
		networkWriter.WritePackedUInt32( ( uint )kCmdCmdUseSpecialSkill );
		networkWriter.Write( GetComponent<NetworkIdentity>().netId );
		networkWriter.WritePackedUInt32( _targetId );
		SendCommandInternal( networkWriter, 0, "CmdUseSpecialSkill" );
	}

	public void CallCmdFireWeaponItem( byte idxWeaponItem, uint targetInstanceId, Vector3 pos, CompressedRotation _compressedRotation )
	{
		if( !NetworkClient.active )
		{
			Debug.LogError( "Command function CmdFireWeaponItem called on server." );
			return;
		}
		if( isServer )
		{
			CmdFireWeaponItem(idxWeaponItem, targetInstanceId, pos, _compressedRotation);
			return;
		}
		NetworkWriter networkWriter = new NetworkWriter();
		networkWriter.Write( ( short )0 );
		networkWriter.Write( ( short )5 );
		networkWriter.WritePackedUInt32( ( uint )kCmdCmdFireWeaponItem );
		networkWriter.Write( GetComponent<NetworkIdentity>().netId );
		networkWriter.WritePackedUInt32( ( uint )idxWeaponItem );
		networkWriter.WritePackedUInt32( targetInstanceId );
		networkWriter.Write( pos );
		Unity.GeneratedNetworkCode._WriteCompressedRotation_None( networkWriter, _compressedRotation );
		SendCommandInternal( networkWriter, 0, "CmdFireWeaponItem" );
	}

	public void CallCmdSendDamage( short _damage, uint _lastHitNetId )
	{
		if( !NetworkClient.active )
		{
			Debug.LogError( "Command function CmdSendDamage called on server." );
			return;
		}
		if( isServer )
		{
			CmdSendDamage(_damage, _lastHitNetId);
			return;
		}
		NetworkWriter networkWriter = new NetworkWriter();
		networkWriter.Write( ( short )0 );
		networkWriter.Write( ( short )5 );
		networkWriter.WritePackedUInt32( ( uint )kCmdCmdSendDamage );
		networkWriter.Write( GetComponent<NetworkIdentity>().netId );
		// The short is widened to uint before packing; InvokeCmdCmdSendDamage casts it back to
		// short.
		networkWriter.WritePackedUInt32( ( uint )_damage );
		networkWriter.WritePackedUInt32( _lastHitNetId );
		SendCommandInternal( networkWriter, 0, "CmdSendDamage" );
	}

	public void CallCmdUpdateTargetId( uint _targetId )
	{
		if( !NetworkClient.active )
		{
			Debug.LogError( "Command function CmdUpdateTargetId called on server." );
			return;
		}
		if( isServer )
		{
			CmdUpdateTargetId(_targetId);
			return;
		}
		NetworkWriter networkWriter = new NetworkWriter();
		networkWriter.Write( ( short )0 );
		networkWriter.Write( ( short )5 );
		networkWriter.WritePackedUInt32( ( uint )kCmdCmdUpdateTargetId );
		networkWriter.Write( GetComponent<NetworkIdentity>().netId );
		networkWriter.WritePackedUInt32( _targetId );
		SendCommandInternal( networkWriter, 0, "CmdUpdateTargetId" );
	}

	/// <summary>
	/// Same pattern as the other CallCmd* methods; the HP short travels as a packed uint and is
	/// restored by InvokeCmdCmdUpdateHP.
	/// </summary>
	public void CallCmdUpdateHP( short _hp )
	{
		if( !NetworkClient.active )
		{
			Debug.LogError( "Command function CmdUpdateHP called on server." );
			return;
		}
		if( isServer )
		{
			CmdUpdateHP(_hp);
			return;
		}
		NetworkWriter networkWriter = new NetworkWriter();
		networkWriter.Write( ( short )0 );
		networkWriter.Write( ( short )5 );
		networkWriter.WritePackedUInt32( ( uint )kCmdCmdUpdateHP );
		networkWriter.Write( GetComponent<NetworkIdentity>().netId );
		networkWriter.WritePackedUInt32( ( uint )_hp );
		SendCommandInternal( networkWriter, 0, "CmdUpdateHP" );
	}
	#endregion
}
