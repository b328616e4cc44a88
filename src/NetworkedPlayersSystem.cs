/*
 * Keeps one network player object per index, spawning it from NetworkManager's prefab the first
 * time it is requested.
 */
using System.Collections.Generic;
using UnityEngine;

class NetworkedPlayersSystem
{
    List<NetPlayer> players = new List<NetPlayer>();
    public NetworkedPlayersSystem()
    {

    }

    public NetPlayer registerPlayer(int i)
    {
        // An index already held returns the cached object. Any other index appends exactly one new
        // object.
        if (players.Count > i)
        {
            return players[i];
        }

        GameObject toSpawn = UnityEngine.Object.Instantiate(NetworkManager.Singleton.pfb_netPlayer);
        toSpawn.active = true;
        NetPlayer pp = toSpawn.GetComponent<NetPlayer>();
        players.Add(pp);

        return pp;
    }
}
