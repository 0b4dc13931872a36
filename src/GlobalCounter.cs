/*
 * Reports coins earned since the last report to a counter server and shows a shared total that
 * climbs between server refreshes. Game over and focus changes tally coins and request a contact,
 * throttled to one a minute. The coroutine then stores the server's base value, increment and
 * period. Update interpolates the displayed value across that period and asks again when the
 * period is 80% used, after 30 minutes, or before any successful reply.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class GlobalCounter : MonoBehaviour
{
    /// <summary>
    /// Negative infinity lets the first unforced contact through the 60-second throttle.
    /// </summary>
    private static float time_lastcontactattempt = float.NegativeInfinity;

    public static GlobalCounter instance
    {
        get;
        private set;
    }

    #region New Coins
    /// <summary>
    /// coins_new holds coins not yet reported. coins_prev holds Stats.Coins at the last tally.
    /// </summary>
    private static EncryptedValue coins_prev_ = new EncryptedValue();
    private static EncryptedValue coins_new_ = new EncryptedValue();

    private static int coins_new
    {
        get { return coins_new_.v; }
        set { coins_new_.v = value; }
    }
    private static int coins_prev
    {
        get { return coins_prev_.v; }
        set { coins_prev_.v = value; }
    }
    #endregion

    /// <summary>
    /// This is the shared total currently shown: value_low plus a fraction of value_delta.
    /// </summary>
    public static ulong value = 0;
    public static bool refreshing = false;

    public ulong value_low = 0;
    public ulong value_delta = 0;
    public float value_period_timerefreshed = 0f;
    public float value_period_position_offset = 0f;
    public float value_period_maximum = 0f;

    private void Awake()
    {
        instance = this;
        // NaN marks that no successful reply has arrived, which forces a contact each frame until
        // one does.
        value_period_timerefreshed = float.NaN;

        coins_prev = Stats.Coins;

        // upload coins upon game over
        Game.on_GameOver.Add(OnGameOver);

        // initial contacting
        ContactServer(true);
    }

    private void Update()
    {
        bool contactserverrequired = false;
        // refresh one half hour after
        if ((Time.realtimeSinceStartup - value_period_timerefreshed) > (60 * 30))
            contactserverrequired = true;

        if (float.IsNaN(value_period_timerefreshed))
        {
            // force
            contactserverrequired = true;
        }
        else
        {
            float p;
            if (value_period_maximum == 0f)
                p = 0f;
            else
            {
                // The fraction of the period elapsed since the last reply. With a period of 60 s,
                // at 30 s p is 0.5, so value_low 1000 and value_delta 50 show 1025; at 48 s p
                // reaches 0.8 and a new contact is due.
                p = Mathf.Clamp01((Time.realtimeSinceStartup - value_period_timerefreshed) / value_period_maximum);
                if (p >= 0.8f)
                    contactserverrequired = true;
            }

            value = (value_low + (ulong)Math.Floor((decimal)value_delta * (decimal)p));
        }

        if (!refreshing)
        {
            if (contactserverrequired)
                ContactServer();
        }
    }

    private void OnGameOver()
    {
        // update number of coins
        coins_new += Stats.Coins - coins_prev;
        coins_prev = Stats.Coins;

        // contact server
        ContactServer();
    }

    public void OnApplicationFocus(bool state)
    {
        ContactServer();
    }

    private static void ContactServer(bool force = false)
    {
        // already busy
        if (refreshing)
        {
            return;
        }

        // avoid resending if not enough time has passed
        if (!force && Time.realtimeSinceStartup - time_lastcontactattempt < 60f)
            return;

        time_lastcontactattempt = Time.realtimeSinceStartup;
        // The flag is set before the coroutine starts and cleared at its end, so only one request
        // runs at a time.
        refreshing = true;
        instance.StartCoroutine("ContactServer_");
    }

    private IEnumerator ContactServer_()
    {
        StringBuilder url = new StringBuilder("https://game-counter.example/loopmania/interface/counter.php", 512);
        
        int count = coins_new;
        if (count > 0)
        {
            coins_new = 0; // do before request. potential (minor) byte loss

            // the id is every other non-dash character of a new guid
            string guid = Guid.NewGuid().ToString();
            StringBuilder id = new StringBuilder(128);
            for (int i = 0; i < guid.Length; i += 2)
            {
                if (guid[i] != '-')
                    id.Append(guid[i]);
            }

            uint mask = 0xD739A175; // coins xor id -- need not be cryptographically secure
            uint mask2 = 0x00000000;
            // The low bytes of id characters 8, 6, 4 and 2 are packed into one uint, with
            // character 8 in the high byte. The checksum is count XOR mask XOR that value, so it
            // can be recomputed from the id and the coin count.
            mask2 |= (uint)id[8] & 0x000000FF;
            mask2 <<= 8;
            mask2 |= (uint)id[6] & 0x000000FF;
            mask2 <<= 8;
            mask2 |= (uint)id[4] & 0x000000FF;
            mask2 <<= 8;
            mask2 |= (uint)id[2] & 0x000000FF;

            url.Append("?");
            url.Append("coins="); url.Append(count);
            url.Append("&checksum="); url.Append((uint) (count) ^ mask ^ mask2);
            url.Append("&id="); url.Append(id.ToString());
        }

        if (Application.isEditor)
        {
            Debug.Log(url.ToString());
        }

        // now contact the server
        WWW www = new WWW(url.ToString());
        www.threadPriority = ThreadPriority.Low;
        yield return www;

        if(!String.IsNullOrEmpty(www.error))
        {
            // connection failed -- give coins back
            Debug.LogError("www error with global counter: " + www.error);
            // On failure, the coins taken for this request are added back for the next attempt.
            coins_new += count;
        }
        else
        {
            // The reply holds up to four numbers separated by spaces, commas or line breaks: base
            // value, increment, period (default 60 s) and offset (default 0). With no numbers,
            // value_low keeps its old value.
            string[] values = www.text.Split(new char[] {' ', '\n', '\r', ','}, StringSplitOptions.RemoveEmptyEntries);

            value_period_timerefreshed = Time.realtimeSinceStartup;
            if (values.Length >= 1)
                value_low = ulong.Parse(values[0]);
            if (values.Length >= 2)
                value_delta = ulong.Parse(values[1]);
            else
                value_delta = 0;
            if (values.Length >= 3)
                value_period_maximum = float.Parse(values[2]);
            else
                value_period_maximum = 60f;
            if (values.Length >= 4)
                value_period_position_offset = float.Parse(values[3]);
            else
                value_period_position_offset = 0f;
        }

        refreshing = false;
    }
}
