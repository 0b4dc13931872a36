/*
 * Moves its object around a circle at speed revolutions per game-time second, taking the current
 * angle from its position and keeping z.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Glimmer : MonoBehaviour
{
    public Vector2 position
    {
        get { return transform.localPosition; }
        set { transform.localPosition = new Vector3(value.x, value.y, transform.localPosition.z); }
    }
    public float speed = 0.5f;

    void Start()
    {
    }

    void Update()
    {
        position = Misc.ToNormal(position.Radians() + Game.timeDelta * speed * Mathf.PI * 2f);
    }
}
