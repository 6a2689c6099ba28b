/*
 * Serializable record of one server entry, with its address, zone, status and a continent-match
 * flag.
 */
using UnityEngine;
using System;

[Serializable]
public class ServerInfoData {
    public int id;
    public string name;
    public string continentCode;
    public string host;
    public int port;
    public string zone;
    public int status;
    public bool isMatchContinent;
}
