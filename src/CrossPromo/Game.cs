/*
 * Holds one entry of the cross-promotion list, built from a JSON object dictionary. It persists
 * the timestamp of this game's last saved image in PlayerPrefs, keyed by id.
 */
using UnityEngine;
using System.Collections.Generic;

namespace CrossPromo
{
    public class Game
    {

        public string name;
        public string id;
        public string linkId;
        public bool promote;
        public string timestampFs;

        /// <summary>
        /// name and id are required keys. link_id falls back to id, promote to false, and timestamp
        /// to "[initial]".
        /// </summary>
        public Game(Dictionary<string, object> data)
        {
            name = (string)data["name"];
            id = (string)data["id"];
            linkId = data.ContainsKey("link_id") ? (string)data["link_id"] : id;
            promote = data.ContainsKey("promote") ? (bool)data["promote"] == true : false;
            timestampFs = data.ContainsKey("timestamp") ? (string)data["timestamp"] : "[initial]";

        }

        /// <summary>
        /// Reads and writes PlayerPrefs directly, so the value survives restarts. It stays empty
        /// until an image has been saved for this id.
        /// </summary>
        public string lastTimestampFs
        {
            get
            {
                return PlayerPrefs.GetString("cp_timestamp_fs_" + id, string.Empty);
            }
            set
            {
                PlayerPrefs.SetString("cp_timestamp_fs_" + id, value);
            }
        }


    }
}
