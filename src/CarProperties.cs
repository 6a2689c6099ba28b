/*
 * Gathers references to a car prefab's child objects, renderers, colliders and per-car managers
 * once in Awake so other components can read them from one place, and holds the car's combat stats
 * and status flags as public fields that other code sets. Lookups use fixed child names such as
 * Particles, Mesh and Colliders, so the prefab hierarchy must match them. The chip and skin
 * managers are bound to whichever player controller component sits on the same object.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Most fields are hidden from the Inspector and are either filled in Awake or left at their
/// defaults for other components to write; only jumpForce and typePassiveSkill stay editable.
/// </summary>
public class CarProperties : MonoBehaviour {
    [HideInInspector]
    public GameObject refWheelHubs;
    [HideInInspector]
    public MeshRenderer[] carMeshes;
    [HideInInspector]
    public MeshRenderer bodyMesh;
    [HideInInspector]
    public List<MeshRenderer> listGunMesh;
    [HideInInspector]
    public LostPolygon.SwiftShadows.SwiftShadow swiftShadowComp;
    [HideInInspector]
    public CheckRenderSwiftShadow checkRenderSwiftComp;
    [HideInInspector]
    public Camera camTarget;
    [HideInInspector]
    public Transform refMeshTransform;
    [HideInInspector]
    public Transform particlesContainer;
    [HideInInspector]
    public Transform healthBarTrans;
    [HideInInspector]
    public Transform nicknameTrans;
    [HideInInspector]
    public Transform itemWeaponTrans;
    [HideInInspector]
    public Transform com;
    [HideInInspector]
    public GameObject particleBurning;
    [HideInInspector]
    public GameObject particleSpeed;
    [HideInInspector]
    public GameObject shield;
    [HideInInspector]
    public GameObject meshParticle;
    [HideInInspector]
    public GameObject highDamage;
    [HideInInspector]
    public GameObject repair;
    [HideInInspector]
    public GameObject jamming;
    [HideInInspector]
    public GameObject virusGameObj;
    [HideInInspector]
    public GameObject cameraCanvas;
    [HideInInspector]
    public Collider radarCol;
    [HideInInspector]
    public Collider refColliders;
    [HideInInspector]
    public List<Collider> listIgnoreCol;
    [HideInInspector]
    public Image healthBarImage;
    [HideInInspector]
    public SkillManager skillManager;
    [HideInInspector]
    public StatusEffectManager statusEffectManager;
    [HideInInspector]
    public PlayerChipManager chipManager;
    [HideInInspector]
    public PlayerSkinManager skinManager;
    [HideInInspector]
    public EmoticonController emojiOnNickname;
    [HideInInspector]
    public EmoticonController emojiOnCar;
    [HideInInspector]
    public GunnerController gunner;
    public PassiveSkills typePassiveSkill;
    [HideInInspector]
    public List<Transform> listRadarTarget;
    public float jumpForce = 10f;
    [HideInInspector]
    public float statStaminaPercent = 100f;

    [HideInInspector]
    public Texture skinTexture;
    [HideInInspector]
    public string nickname;
    [HideInInspector]
    public byte decreaseRespawnTime;
    [HideInInspector]
    public short totalDamageIce;
    [HideInInspector]
    public short moreSupport;
    [HideInInspector]
    public short moreShield;
    [HideInInspector]
    public short autoRegenHP;
    [HideInInspector]
    public bool isBurning;
    [HideInInspector]
    public bool isInvisible;
    [HideInInspector]
    public bool isUsingNitro;
    [HideInInspector]
    public bool isJamming;
    [HideInInspector]
    public bool immuneShock;
    [HideInInspector]
    public bool immuneFrost;
    [HideInInspector]
    public float healHpPercent;
    [HideInInspector]
    public float criticalRate;
    [HideInInspector]
    public float criticalRateMissile;
    [HideInInspector]
    public float statusDuration;
    [HideInInspector]
    public float machineDmgReduction;
    [HideInInspector]
    public float powerDmgReduction;
    [HideInInspector]
    public float homingDmgReduction;
    [HideInInspector]
    public float napalmDmgReduction;
    [HideInInspector]
    public float mortarDmgReduction;
    /// <summary>
    /// Backing field for IsDie; the property adds no checks or side effects.
    /// </summary>
    private bool isDie;

    public bool IsDie {
        get {
            return isDie;
        }
        set {
            isDie = value;
        }
    }

    void Awake () { 
        // Transform.FindChild returns null for a missing name, so each chained FindChild or
        // GetComponent here assumes the named child exists; otherwise Awake stops with a
        // NullReferenceException and the later lookups are never made.
        particlesContainer = transform.FindChild("Particles");
        particleBurning = particlesContainer.FindChild("ParticleBurning").gameObject;
        particleSpeed = particlesContainer.FindChild("SpeedBoost").gameObject;
        shield = particlesContainer.FindChild("Shield").gameObject;
        meshParticle = particlesContainer.FindChild("MeshParticle").gameObject;

        gunner = transform.FindChild("Gunner").GetComponent<GunnerController>();
        refColliders = transform.FindChild("Colliders").GetComponent<Collider>();
        refWheelHubs = transform.FindChild("WheelsHubs").gameObject;
        radarCol = transform.FindChild("Radar").GetComponent<Collider>();
        refMeshTransform = transform.FindChild("Mesh");
        bodyMesh = refMeshTransform.FindChild("body").GetComponent<MeshRenderer>();
        listGunMesh = new List<MeshRenderer>();
        // Only direct children of Mesh tagged Gun are collected; nested objects are not searched.
        for (int i = 0; i < refMeshTransform.childCount; i++) {
            var trans = refMeshTransform.GetChild(i);
            if (trans.CompareTag("Gun")) {
                listGunMesh.Add(trans.GetComponent<MeshRenderer>());
            }
        }
        // Both shadow components are read from the body mesh object and stay null if it lacks
        // them.
        swiftShadowComp = bodyMesh.GetComponent<LostPolygon.SwiftShadows.SwiftShadow>();
        checkRenderSwiftComp = bodyMesh.GetComponent<CheckRenderSwiftShadow>();
        com = transform.FindChild("COM");
        itemWeaponTrans = transform.FindChild("ItemGunAttachPoint");
        listRadarTarget = new List<Transform>();
        cameraCanvas = GameObject.FindGameObjectWithTag("CameraCanvas");
        // The camera is optional: with no object tagged CamTarget, camTarget stays null.
        GameObject camObj = GameObject.FindGameObjectWithTag("CamTarget");
        if (camObj != null) {
            camTarget = camObj.GetComponent<Camera>();
        }
        // Holds the car's own body collider and its shield collider, in that order.
        listIgnoreCol = new List<Collider>();
        listIgnoreCol.Add(refColliders);
        listIgnoreCol.Add(shield.GetComponent<Collider>());

        if (refMeshTransform != null) {
            // The array has one slot per Mesh child, so a child without a MeshRenderer leaves a
            // null entry at its index instead of shrinking the array; three children with one
            // lacking a renderer give a length-3 array holding one null.
            carMeshes = new MeshRenderer[refMeshTransform.childCount];
            for (int i = 0; i < carMeshes.Length; i++) {
                MeshRenderer mesh = refMeshTransform.GetChild(i).GetComponent<MeshRenderer>();
                if (mesh != null) {
                    carMeshes[i] = mesh;
                }
            }
        }
        // Each car gets its own runtime SkillManager and StatusEffectManager instances rather than
        // sharing assets.
        skillManager = ScriptableObject.CreateInstance<SkillManager>();
        statusEffectManager = ScriptableObject.CreateInstance<StatusEffectManager>();
        // PlayerController is checked first; PlayerControllerNetwork is used only when it is
        // absent, and with neither component the chip and skin managers remain null.
        if (GetComponent<PlayerController>() != null) {
            chipManager = new PlayerChipManager(GetComponent<PlayerController>());
            skinManager = new PlayerSkinManager(GetComponent<PlayerController>());
        }
        else if (GetComponent<PlayerControllerNetwork>() != null) {
            chipManager = new PlayerChipManager(GetComponent<PlayerControllerNetwork>());
            skinManager = new PlayerSkinManager(GetComponent<PlayerControllerNetwork>());
        }

    }
}
