/*
 * Shows a full-screen cross-promotion panel in one of two modes and handles the single press that
 * dismisses it. Show either reveals the CTA text, when ctaReady allows, or picks a loaded game,
 * promoted ones first, loads its cached image into the picture and reveals that. showingCTA and
 * shownGame record which mode is showing. Update waits for a left-button press while the container
 * is active and raycasts through the manager's camera. A picture hit opens the store page and a
 * text hit raises OnCTAClicked.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

namespace CrossPromo
{
    public class FullScreenAd : MonoBehaviour
    {
        public static event System.Action OnCTAClicked;

        // container holds the picture and the CTA text; it is what is shown and hidden.
        public GameObject container;
        // The picture's Renderer, with a BoxCollider on its GameObject for the click.
        public Renderer picture;
        // The CTA text, with a BoxCollider on its GameObject for the click.
        public TMPro.TextMeshPro ctaText;
        /// <summary>
        /// While this is false, Show with cta true returns at once and nothing changes.
        /// </summary>
        public bool ctaReady;

        private bool midGame;
        private bool showingCTA;
        private Game shownGame;
        private static readonly System.Random random = new System.Random();

        public void Show(bool midGame, bool cta)
        {
            this.midGame = midGame;

            if (cta)
            {
                if (!ctaReady)
                    return;

                shownGame = null;
                showingCTA = true;
                picture.gameObject.SetActive(false);
                ctaText.gameObject.SetActive(true);
                container.SetActive(true);
                Debug.Log("[cross-promo] showing CTA " + ctaText.text);
                return;
            }

            // With no loaded games, nothing is shown and the previous state is left as it was.
            if (CrossPromoManager.loadedGames.Count == 0)
                return;

            // a promoted game first, otherwise any
            List<Game> candidates = CrossPromoManager.loadedGames.FindAll(g => g.promote);
            // With three loaded games of which one is promoted, that one is chosen every time.
            if (candidates.Count == 0)
                candidates = CrossPromoManager.loadedGames;
            Game game = candidates[random.Next(candidates.Count)];

            Texture2D texture = new Texture2D(2, 2);
            // A missing cache file makes ReadAllBytes throw before anything is shown.
            texture.LoadImage(File.ReadAllBytes(Application.persistentDataPath + "/CrossPromoCache/cp_full_" + game.id + ".jpg"));
            picture.material.mainTexture = texture;

            shownGame = game;
            showingCTA = false;
            ctaText.gameObject.SetActive(false);
            picture.gameObject.SetActive(true);
            container.SetActive(true);
            Debug.Log("[cross-promo] showing " + game.name);
        }

        void Update()
        {
            if (!container.activeSelf || !Input.GetMouseButtonDown(0))
                return;

            RaycastHit hit;
            GameObject clicked = null;
            if (Physics.Raycast(CrossPromoManager.instance.cam.ScreenPointToRay(Input.mousePosition), out hit))
                clicked = hit.collider.gameObject;

            if (!showingCTA && clicked == picture.gameObject)
            {
                if (CrossPromoManager.Platform == CrossPromoManager.SupportedPlatform.android)
                    Application.OpenURL("market://details?id=" + shownGame.linkId);
                else
                    Application.OpenURL("itms-apps://itunes.apple.com/app/" + shownGame.linkId);
            }
            else if (showingCTA && clicked == ctaText.gameObject)
            {
                if (OnCTAClicked != null)
                    OnCTAClicked();
            }

            // Any press while the panel is active, even one that hits nothing, closes it.
            container.SetActive(false);
        }
    }
}
