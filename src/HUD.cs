/*
 * Shows the UI layer matching the screen shape. It also plays bonus messages one at a time, at
 * least 0.5 s of game time apart, and places floating score texts under the game object. Game over
 * drops every pending message.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

public class HUD : MonoBehaviour
{
    public FloatingText floatingtext_template;

    private static Queue<string> bonus_messages = new Queue<string>();
    private static float timer_bonusdelay = 0f;
    /// <summary>
    /// Messages from the same frame are joined here and queued as one entry in Update. For example,
    /// "AVERAGE SCORE" and "NEW HIGHSCORE!" in one frame show as one two-line text.
    /// </summary>
    private static string bonus_messages_newest = null;

    public static HUD Instance
    {
        get;
        private set;
    }

    public static Camera camera
    {
        get { return Instance.GetComponent<Camera>(); }
    }

    private void Awake()
    {
        Instance = this;

        Game.on_GameOver.Add(OnGameOver);
    }

    private static void OnGameOver()
    {
        bonus_messages.Clear();
        bonus_messages_newest = null;
    }

    private void Update()
    {
        int layermask_portrait = LayerMask.GetMask("UI - Portrait");
        int layermask_landscape = LayerMask.GetMask("UI - Landscape");

        // Both orientation UI layers are cleared, then only the one matching the current screen
        // shape is drawn.
        camera.cullingMask &= ~(layermask_portrait | layermask_landscape);
        if (Screen.width > Screen.height) // landscape
            camera.cullingMask |= layermask_landscape;
        else // portrait
            camera.cullingMask |= layermask_portrait;

        #region Bonus messages
        if (bonus_messages_newest != null)
        {
            bonus_messages.Enqueue(bonus_messages_newest);
            bonus_messages_newest = null;
        }

        // The delay counts down in game time, so a changed timeRate also changes the gap between
        // messages.
        timer_bonusdelay = Mathf.Max(0f, timer_bonusdelay - Game.timeDelta);
        if (timer_bonusdelay == 0f && bonus_messages.Count > 0)
            ShowBonusTextNow(bonus_messages.Dequeue());

        #endregion
    }

    public static void ShowBonusText(string text)
    {
        if (bonus_messages_newest != null)
            bonus_messages_newest = bonus_messages_newest + "\n" + text;
        else
            bonus_messages_newest = text;
    }

    private static void ShowBonusTextNow(string text)
    {
        TextMeshPro o = GameObject.Instantiate(Game.Instance.object_BonusText);
        o.text = text;
        o.transform.SetParent(Game.Instance.transform);
        o.transform.localPosition = Vector2.zero;

        // The next queued message waits 0.5 s of game time.
        timer_bonusdelay = 0.5f;
    }

    public static FloatingText ShowFloatingText(string text, Vector2 xy)
    {
        FloatingText o = FloatingText.Get();
        o.transform.SetParent(Game.Instance.transform);
        o.transform.localRotation = Quaternion.identity;

        o.text = text;
        o.position = xy;
        // Each floating text starts drifting upward at 0.25 units per second.
        o.velocity = new Vector2(0f, 0.25f);

        return o;
    }
}
