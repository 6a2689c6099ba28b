/*
 * Groups UNET transport settings as plain fields: ack delay, several timeouts, message queue,
 * packet and fragment sizes, and two drop thresholds.
 */
using UnityEngine;
using UnityEngine.Networking;

public struct ConfigUnet
{
    public uint ackDelay;

    public uint allCostTimeout;

    public ushort maxSentMessageQueueSize;

    public byte networkDropThreshold;

    public byte overflowDropThreshold;

    public ushort packetSize;

    public uint ReducedPingTimeout;

    public bool isAcksLong;

    public ushort fragmentSize;

    public uint disconnectTimeout;
}
