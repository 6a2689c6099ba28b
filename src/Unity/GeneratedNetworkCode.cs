/*
 * Serializes structs, arrays and sync lists for UNET messages through paired static write and read
 * methods. The stream carries no field names or tags, so each reader must consume exactly what its
 * writer emitted, in the same order and encoding. Sync lists and arrays start with a ushort count.
 * Lists are rebuilt by clearing them and then adding each deserialized item. A null array is
 * written as count 0 and read back as an empty array. Small integers travel as packed uint32
 * values and are cast back to their declared types on read, and nested structs reuse their own
 * type's helpers.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.Networking;

namespace Unity
{
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)] 
    public class GeneratedNetworkCode
    {
        /// <summary>
        /// Rebuilds a ListBotPersistentData from the stream. It reads the ushort count from the
        /// matching writer, clears the list so earlier contents do not survive, then deserializes
        /// and appends that many items. A count of 0 leaves the list empty.
        /// </summary>
        static public void _ReadStructListBotPersistentData_BotUnetManager(NetworkReader reader, BotUnetManager.ListBotPersistentData instance)
        {
            ushort count = reader.ReadUInt16();
            instance.Clear();
            for (ushort i = 0; i < count; i += 1)
            {
                instance.AddInternal(instance.DeserializeItem(reader));
            }
        }
        /// <summary>
        /// Writes the ushort count before the items so the reader knows how many to take. Each item
        /// is encoded by the list's own SerializeItem, which must match its DeserializeItem.
        /// </summary>
        static public void _WriteStructListBotPersistentData_BotUnetManager(NetworkWriter writer, BotUnetManager.ListBotPersistentData value)
        {
            ushort count = value.Count;
            writer.Write(count);
            for (ushort i = 0; i < count; i += 1)
            {
                value.SerializeItem(writer, value.GetItem(i));
            }
        }
        /// <summary>
        /// Uses the same count, clear and append layout as the persistent data reader, here for
        /// ListBotTransform.
        /// </summary>
        static public void _ReadStructListBotTransform_BotUnetManager(NetworkReader reader, BotUnetManager.ListBotTransform instance)
        {
            ushort count = reader.ReadUInt16();
            instance.Clear();
            for (ushort i = 0; i < count; i += 1)
            {
                instance.AddInternal(instance.DeserializeItem(reader));
            }
        }
        /// <summary>
        /// Count-prefixed writer for ListBotTransform, paired with the reader above.
        /// </summary>
        static public void _WriteStructListBotTransform_BotUnetManager(NetworkWriter writer, BotUnetManager.ListBotTransform value)
        {
            ushort count = value.Count;
            writer.Write(count);
            for (ushort i = 0; i < count; i += 1)
            {
                value.SerializeItem(writer, value.GetItem(i));
            }
        }
        /// <summary>
        /// Reader for ListBotProperty; clearing before the loop keeps earlier items out of the
        /// rebuilt list.
        /// </summary>
        static public void _ReadStructListBotProperty_BotUnetManager(NetworkReader reader, BotUnetManager.ListBotProperty instance)
        {
            ushort count = reader.ReadUInt16();
            instance.Clear();
            for (ushort i = 0; i < count; i += 1)
            {
                instance.AddInternal(instance.DeserializeItem(reader));
            }
        }
        /// <summary>
        /// Writer for ListBotProperty, with the same ushort count prefix.
        /// </summary>
        static public void _WriteStructListBotProperty_BotUnetManager(NetworkWriter writer, BotUnetManager.ListBotProperty value)
        {
            ushort count = value.Count;
            writer.Write(count);
            for (ushort i = 0; i < count; i += 1)
            {
                value.SerializeItem(writer, value.GetItem(i));
            }
        }
        /// <summary>
        /// Reader for TeamNetworkStartPos; the list ends up holding exactly the items in the
        /// message.
        /// </summary>
        static public void _ReadStructTeamNetworkStartPos_MainGameObserver(NetworkReader reader, MainGameObserver.TeamNetworkStartPos instance)
        {
            ushort count = reader.ReadUInt16();
            instance.Clear();
            for (ushort i = 0; i < count; i += 1)
            {
                instance.AddInternal(instance.DeserializeItem(reader));
            }
        }
        /// <summary>
        /// Writer for TeamNetworkStartPos; its output is what the reader above expects.
        /// </summary>
        static public void _WriteStructTeamNetworkStartPos_MainGameObserver(NetworkWriter writer, MainGameObserver.TeamNetworkStartPos value)
        {
            ushort count = value.Count;
            writer.Write(count);
            for (ushort i = 0; i < count; i += 1)
            {
                value.SerializeItem(writer, value.GetItem(i));
            }
        }
        /// <summary>
        /// Reader for SyncWeapons, using the same clear-then-append pattern as the other list
        /// readers.
        /// </summary>
        static public void _ReadStructSyncWeapons_PlayerControllerNetwork(NetworkReader reader, PlayerControllerNetwork.SyncWeapons instance)
        {
            ushort count = reader.ReadUInt16();
            instance.Clear();
            for (ushort i = 0; i < count; i += 1)
            {
                instance.AddInternal(instance.DeserializeItem(reader));
            }
        }
        /// <summary>
        /// Writer for SyncWeapons: the count first, then each item in list order.
        /// </summary>
        static public void _WriteStructSyncWeapons_PlayerControllerNetwork(NetworkWriter writer, PlayerControllerNetwork.SyncWeapons value)
        {
            ushort count = value.Count;
            writer.Write(count);
            for (ushort i = 0; i < count; i += 1)
            {
                value.SerializeItem(writer, value.GetItem(i));
            }
        }
        /// <summary>
        /// Object initializer assignments run in textual order, so maxIndex, a, b and c are read in
        /// the writer's order. Each cast narrows a packed uint back: a = -5 is sent as 4294967291,
        /// and (short) restores -5. Such negative values take more bytes than small positive ones.
        /// </summary>
        static public CompressedRotation _ReadCompressedRotation_None(NetworkReader reader)
        {
            return new CompressedRotation
            {
                maxIndex = (byte)reader.ReadPackedUInt32(),
                a = (short)reader.ReadPackedUInt32(),
                b = (short)reader.ReadPackedUInt32(),
                c = (short)reader.ReadPackedUInt32()
            };
        }
        /// <summary>
        /// Widens each field to uint for packed encoding; shorts are sign-extended, and the
        /// reader's narrowing casts undo this.
        /// </summary>
        static public void _WriteCompressedRotation_None(NetworkWriter writer, CompressedRotation value)
        {
            writer.WritePackedUInt32((uint)value.maxIndex);
            writer.WritePackedUInt32((uint)value.a);
            writer.WritePackedUInt32((uint)value.b);
            writer.WritePackedUInt32((uint)value.c);
        }
        /// <summary>
        /// Writes position as a raw Vector3, then the rotation through the compressed helper, then
        /// forward and sides as packed values, and finally timeStamp as a float.
        /// _ReadSyncResults_CarUserControlNetwork reads the same sequence.
        /// </summary>
        static public void _WriteSyncResults_CarUserControlNetwork(NetworkWriter writer, CarUserControlNetwork.SyncResults value)
        {
            writer.Write(value.position);
            _WriteCompressedRotation_None(writer, value.compressedRotation);
            writer.WritePackedUInt32((uint)value.forward);
            writer.WritePackedUInt32((uint)value.sides);
            writer.Write(value.timeStamp);
        }
        /// <summary>
        /// Mirrors the writer field for field. The sbyte casts keep only the low byte, so forward =
        /// -1, sent as 4294967295, reads back as -1.
        /// </summary>
        static public CarUserControlNetwork.SyncResults _ReadSyncResults_CarUserControlNetwork(NetworkReader reader)
        {
            return new CarUserControlNetwork.SyncResults
            {
                position = reader.ReadVector3(),
                compressedRotation = _ReadCompressedRotation_None(reader),
                forward = (sbyte)reader.ReadPackedUInt32(),
                sides = (sbyte)reader.ReadPackedUInt32(),
                timeStamp = reader.ReadSingle()
            };
        }
        /// <summary>
        /// Writes a Room in a fixed order: two strings, the password flag, player limit, host IP,
        /// port and connection id. The ints are packed as uint.
        /// </summary>
        static public void _WriteRoom_MasterMsgTypes(NetworkWriter writer, MasterMsgTypes.Room value)
        {
            writer.Write(value.name);
            writer.Write(value.comment);
            writer.Write(value.passwordProtected);
            writer.WritePackedUInt32((uint)value.playerLimit);
            writer.Write(value.hostIp);
            writer.WritePackedUInt32((uint)value.hostPort);
            writer.WritePackedUInt32((uint)value.connectionId);
        }
        /// <summary>
        /// A null array and an empty one both produce count 0, so the reader returns an empty array
        /// for either; otherwise each room follows the count.
        /// </summary>
        static public void _WriteArrayRoom_None(NetworkWriter writer, MasterMsgTypes.Room[] value)
        {
            if (value == null)
            {
                writer.Write((UInt16)0);
                return;
            }
            writer.Write((ushort)value.Length);
            for (ushort i = 0; (int)i < value.Length; i += 1)
            {
                _WriteRoom_MasterMsgTypes(writer, value[(int)i]);
            }
        }
        /// <summary>
        /// Reads a Room in exactly the order _WriteRoom_MasterMsgTypes writes it; the (int) casts
        /// turn the packed uint values back into ints.
        /// </summary>
        static public MasterMsgTypes.Room _ReadRoom_MasterMsgTypes(NetworkReader reader)
        {
            return new MasterMsgTypes.Room
            {
                name = reader.ReadString(),
                comment = reader.ReadString(),
                passwordProtected = reader.ReadBoolean(),
                playerLimit = (int)reader.ReadPackedUInt32(),
                hostIp = reader.ReadString(),
                hostPort = (int)reader.ReadPackedUInt32(),
                connectionId = (int)reader.ReadPackedUInt32()
            };
        }
        /// <summary>
        /// Reads the ushort count, then that many rooms; a count of 0 returns a new empty array, so
        /// callers never get null.
        /// </summary>
        static public MasterMsgTypes.Room[] _ReadArrayRoom_None(NetworkReader reader)
        {
            int count = (int)reader.ReadUInt16();
            if (count == 0)
            {
                return new MasterMsgTypes.Room[0];
            }
            MasterMsgTypes.Room[] array = new MasterMsgTypes.Room[count];
            for (int i = 0; i < count; i++)
            {
                array[i] = _ReadRoom_MasterMsgTypes(reader);
            }
            return array;
        }
        /// <summary>
        /// Packs the chip id, then the level, each widened from int to uint.
        /// </summary>
        static public void _WriteCarChipPlayerPrefab_None(NetworkWriter writer, CarChipPlayerPrefab value)
        {
			writer.WritePackedUInt32((uint)value.chipID);
            writer.WritePackedUInt32((uint)value.chipLevel);
        }
        /// <summary>
        /// Count-prefixed like the room array, with null written as count 0.
        /// </summary>
        static public void _WriteArrayCarChipPlayerPrefab_None(NetworkWriter writer, CarChipPlayerPrefab[] value)
        {
            if (value == null)
            {
                writer.Write((UInt16)0);
                return;
            }
            writer.Write((ushort)value.Length);
            for (ushort i = 0; (int)i < value.Length; i += 1)
            {
                _WriteCarChipPlayerPrefab_None(writer, value[(int)i]);
            }
        }
        /// <summary>
        /// Writes every field in declaration order, with the chip array last.
        /// _ReadPlayerPrefabProperties_None reads the same sequence, so adding or moving a field
        /// means changing both methods together.
        /// </summary>
        static public void _WritePlayerPrefabProperties_None(NetworkWriter writer, PlayerPrefabProperties value)
        {
            writer.WritePackedUInt32((uint)value.prefabIndex);
            writer.WritePackedUInt32((uint)value.team);
            writer.WritePackedUInt32((uint)value.slotId);
            writer.WritePackedUInt32((uint)value.stamina);
            writer.WritePackedUInt32(value.unetId);
            writer.Write(value.userID);
            writer.Write(value.nickname);
            writer.WritePackedUInt32((uint)value.skinId);
            writer.WritePackedUInt32((uint)value.carId);
            writer.WritePackedUInt32((uint)value.level);
            writer.WritePackedUInt32((uint)value.idSkillSupport);
            writer.WritePackedUInt32((uint)value.maxKillStreak);
            writer.WritePackedUInt32((uint)value.timeStart);
            writer.Write(value.playerSkill);
            writer.Write(value.playerChip);
            _WriteArrayCarChipPlayerPrefab_None(writer, value.arrCarChip);
        }
        /// <summary>
        /// Writes the three counters, timeStart and the HP pair as packed values, then position and
        /// rotation as raw Vector3s, then the respawn flag.
        /// </summary>
        static public void _WritePlayerReconnectData_None(NetworkWriter writer, PlayerReconnectData value)
        {
            writer.WritePackedUInt32((uint)value.countKilled);
            writer.WritePackedUInt32((uint)value.countDead);
            writer.WritePackedUInt32((uint)value.countAssist);
            writer.WritePackedUInt32((uint)value.timeStart);
            writer.WritePackedUInt32((uint)value.currentHP);
            // A maxHP of -1 is widened to 4294967295 here and narrowed back to -1 by the reader's
            // (short) cast.
            writer.WritePackedUInt32((uint)value.maxHP);
            writer.Write(value.pos);
            writer.Write(value.rot);
            writer.Write(value.isRespawning);
        }
        /// <summary>
        /// Reads the chip id, then the level, matching the writer's order.
        /// </summary>
        static public CarChipPlayerPrefab _ReadCarChipPlayerPrefab_None(NetworkReader reader)
        {
            return new CarChipPlayerPrefab
            {
				chipID = (int)reader.ReadPackedUInt32(),
                chipLevel = (int)reader.ReadPackedUInt32(),
            };
        }
        /// <summary>
        /// A count of 0 returns an empty array, so arrCarChip is never null after reading, even
        /// when the writer got null.
        /// </summary>
        static public CarChipPlayerPrefab[] _ReadArrayCarChipPlayerPrefab_None(NetworkReader reader)
        {
            int count = (int)reader.ReadUInt16();
            if (count == 0)
            {
                return new CarChipPlayerPrefab[0];
            }
            CarChipPlayerPrefab[] array = new CarChipPlayerPrefab[count];
            for (int i = 0; i < count; i++)
            {
                array[i] = _ReadCarChipPlayerPrefab_None(reader);
            }
            return array;
        }
        /// <summary>
        /// Reads every field in the writer's order, since the initializer runs top to bottom. Each
        /// cast narrows a packed uint back, so a prefabIndex of -1 arrives as -1.
        /// </summary>
        static public PlayerPrefabProperties _ReadPlayerPrefabProperties_None(NetworkReader reader)
        {
            return new PlayerPrefabProperties
            {
                prefabIndex = (short)reader.ReadPackedUInt32(),
                team = (byte)reader.ReadPackedUInt32(),
                slotId = (byte)reader.ReadPackedUInt32(),
                stamina = (byte)reader.ReadPackedUInt32(),
                unetId = reader.ReadPackedUInt32(),
                userID = reader.ReadString(),
                nickname = reader.ReadString(),
                skinId = (int)reader.ReadPackedUInt32(),
                carId = (int)reader.ReadPackedUInt32(),
                level = (ushort)reader.ReadPackedUInt32(),
                idSkillSupport = (ushort)reader.ReadPackedUInt32(),
                maxKillStreak = (ushort)reader.ReadPackedUInt32(),
                timeStart = (ushort)reader.ReadPackedUInt32(),
                playerSkill = reader.ReadString(),
                playerChip = reader.ReadString(),
                arrCarChip = _ReadArrayCarChipPlayerPrefab_None(reader)
            };
        }
        /// <summary>
        /// Reverses _WritePlayerReconnectData_None: the ushort counters and short HP values are
        /// narrowed from packed uints, then two Vector3s and the respawn flag are read.
        /// </summary>
        static public PlayerReconnectData _ReadPlayerReconnectData_None(NetworkReader reader)
        {
            return new PlayerReconnectData
            {
                countKilled = (ushort)reader.ReadPackedUInt32(),
                countDead = (ushort)reader.ReadPackedUInt32(),
                countAssist = (ushort)reader.ReadPackedUInt32(),
                timeStart = (ushort)reader.ReadPackedUInt32(),
                currentHP = (short)reader.ReadPackedUInt32(),
                maxHP = (short)reader.ReadPackedUInt32(),
                pos = reader.ReadVector3(),
                rot = reader.ReadVector3(),
                isRespawning = reader.ReadBoolean(),
            };
        }
    }
}
