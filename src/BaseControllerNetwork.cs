/*
 * Gives each networked car a shared base: its sibling components, a set of health and identity
 * values kept in step from server to clients, and a way to attach guns. Awake gathers the car
 * controller, input, properties and event components from the same GameObject, and subclasses
 * reach them through the protected fields. The team, slot, network id, HP and guard fields use the
 * UNET SyncVar mechanism, and each one has a wrapper property that routes writes through
 * SetSyncVar.
 */
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.NetworkSystem;

/// <summary>
/// A sendInterval of 0.05 seconds limits state updates for this behaviour to at most about twenty
/// per second, sent on channel 0.
/// </summary>
[NetworkSettings (channel = 0, sendInterval = 0.05f)]
public class BaseControllerNetwork : NetworkBehaviour
{
	protected RCCCarControllerV2 carController;
	protected CarUserControlNetwork carUserControl;
	protected Transform trans;

	[HideInInspector]
	public CarProperties carProps;
	[HideInInspector]
	public CarEventHandler carEvent;

	[SyncVar]
	[HideInInspector]
	public byte team;
	[SyncVar]
	[HideInInspector]
	public byte slotId;
	[SyncVar]
	[HideInInspector]
	public uint unetId;
	[SyncVar]
	[HideInInspector]
	public short maxHP = 1000;
	[SyncVar]
	[HideInInspector]
	public short currentHP = 200;
	[SyncVar]
	[HideInInspector]
	public short guard;




	public RCCCarControllerV2 CarController{
		get{ return this.carController; }
	}

	protected virtual void Awake ()
	{
		this.trans = this.transform;
		this.carProps = GetComponent<CarProperties>();
		this.carEvent = GetComponent<CarEventHandler>();
		this.carController = GetComponent<RCCCarControllerV2>();
		this.carUserControl = GetComponent<CarUserControlNetwork>();

		// With the default initializers, currentHP ends up at 1000 rather than 200. The plain
		// field is assigned here, so no SyncVar dirty bit is set.
		this.currentHP = this.maxHP;
	}

	public virtual int AddGunItemPrefab(string _gunName, ushort _amount)
	{
		// The gunner is created only on first use, by loading the Gunner prefab under this car's
		// transform, and later calls reuse it.
		if (this.carProps.gunner == null) {
			this.carProps.gunner = SGGameObjectUtils.LoadGameObject (trans, "Prefabs/Gunner").GetComponent<GunnerController>();
		}
        // Ownership is tagged with this car's unetId. The result is whatever the gunner's
        // AddGunByItemName reports.
        return this.carProps.gunner.AddGunByItemName(_gunName, this.unetId, _amount);
	}

	#region Automatic-Generation

	public byte Networkteam
	{
		get
		{
			return team;
		}
		[param: In]
		set
		{
			// Each wrapper passes its own bit (1, 2, 4, 8, 16, 32, in field order) so UNET knows
			// which value to resend. Assigning the field directly skips this marking.
			SetSyncVar<byte>( value, ref team, 1u );
		}
	}

	public byte NetworkslotId
	{
		get
		{
			return slotId;
		}
		[param: In]
		set
		{
			SetSyncVar<byte>( value, ref slotId, 2u );
		}
	}

	public uint NetworkunetId
	{
		get
		{
			return unetId;
		}
		[param: In]
		set
		{
			SetSyncVar<uint>( value, ref unetId, 4u );
		}
	}

	public short NetworkmaxHP
	{
		get
		{
			return maxHP;
		}
		[param: In]
		set
		{
			SetSyncVar<short>( value, ref maxHP, 8u );
		}
	}

	public short NetworkcurrentHP
	{
		get
		{
			return currentHP;
		}
		[param: In]
		set
		{
			SetSyncVar<short>( value, ref currentHP, 16u );
		}
	}

	public short Networkguard
	{
		get
		{
			return guard;
		}
		[param: In]
		set
		{
			SetSyncVar<short>( value, ref guard, 32u );
		}
	}
	#endregion
}
