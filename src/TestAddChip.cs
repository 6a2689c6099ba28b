/*
 * A test helper for a scene with one player and several enemies. It finds the Player-tagged car,
 * giving enemy AIs sequential gun IDs and retrying the lookup each frame until the player appears.
 * It shows a Reset button that respawns the car in place, and ApplyChip rebuilds the car's stats
 * and then applies a list of chips.
 */
using System.Collections.Generic;
using UnityEngine;

public class TestAddChip : MonoBehaviour
{
    private GUIStyle lbStyle;

    public PlayerController player { get; set; }

    private void Awake()
    {
        lbStyle = new GUIStyle();
        lbStyle.normal.textColor = Color.black;
        lbStyle.alignment = TextAnchor.MiddleCenter;

        GameObject p = GameObject.FindGameObjectWithTag("Player");
        if (p != null)
        {
            player = p.GetComponent<PlayerController>();
        }
    }

    private void Start()
    {
        GameObject[] listEnemies = GameObject.FindGameObjectsWithTag("Enemy");
        if (listEnemies != null)
        {
            // Only enemies that have an AIController use up an ID. For three enemies where the
            // middle one lacks the component, the IDs given are 1 and 2.
            uint bulletid = 1;
            for (int i = 0; i < listEnemies.Length; i++)
            {
                AIController controller = listEnemies[i].GetComponent<AIController>();
                if (controller != null)
                {
                    controller.SetGunID(bulletid);
                    bulletid++;
                }
            }
        }
    }

    private void Update()
    {
        // The player may spawn after Awake, so the lookup is repeated every frame until a
        // PlayerController is found.
        if (player == null)
        {
            GameObject p = GameObject.FindGameObjectWithTag("Player");
            if (p != null)
            {
                player = p.GetComponent<PlayerController>();
            }
        }
    }

    private void OnGUI()
    {
        if (player != null)
        {
            if (GUI.Button(new Rect(10, 110, 100, 100), "Reset"))
            {
                Reset();
            }
        }
    }

    /// <summary>
    /// player must not be null when this is called.
    /// </summary>
    public void ApplyChip(List<int> listChip)
    {
        // Configs are reassigned, and each machine gun's bullet damage is reset to
        // originDmgMachine before any chips are applied, so the chips work from those base values
        // on every call instead of piling onto earlier ones.
        player.AssignConfigs();
        for (int i = 0; i < player.carProps.gunner.mainGuns.Count; i++)
        {
            if (player.carProps.gunner.mainGuns[i] is MachineGun)
            {
                player.carProps.gunner.mainGuns[i].bullet.kineticDamage = ((MachineGun)player.carProps.gunner.mainGuns[i]).originDmgMachine;
            }
        }
        for (int i = 0; i < listChip.Count; i++)
        {
            // Each chip ID is applied with a second argument of 1. Duplicate IDs in the list are
            // applied again.
            player.carProps.chipManager.ApplyChip(listChip[i], 1);
        }

        // HP is refilled last, after the chips, so it uses the maxHP those chips leave.
        player.CurrentHP = player.maxHP;
    }

    private void Reset()
    {
        // The car's pose and the camera rotation are read before Destroy, because the new car
        // spawns elsewhere and is moved back to them.
        Vector3 pos = player.transform.position;
        Quaternion rot = player.transform.rotation;
        Quaternion camRot = Camera.main.transform.rotation;
        // Destroy takes effect at the end of the frame, so the old and new cars exist together
        // briefly.
        GameObject.Destroy(player.gameObject);

        player = SpawnManager.Instance.SpawnPlayer(CarListComp.selectedIdxCar);
        player.transform.position = pos;
        player.transform.rotation = rot;

        Camera.main.transform.rotation = camRot;
        GameObject iconDes = GameObject.FindGameObjectWithTag("CamTarget");
        // The CamTarget object is given the saved camera rotation as well, when one exists.
        if (iconDes != null) iconDes.transform.rotation = camRot;
    }
}
