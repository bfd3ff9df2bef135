/*
 * Places compass icons along a horizontal UI bar according to the angle between the player's local
 * +Y axis and a point. Start registers the eight direction icons as poles that target the player
 * at fixed offsets. Each frame, Update re-places those poles and every keyed waypoint through
 * SetPosition, and fades out icons whose angle falls outside ±1.58 radians. Add, Get, SetColor,
 * Remove and Clear manage the keyed waypoints, each of which pairs an icon prefab and target with
 * its instantiated object and CanvasGroup.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace CALTADEX {
public class CompassBar : MonoBehaviour {
    public Transform player;

    [Space]
    public Transform north;
    public Transform south;
    public Transform east;
    public Transform west;
    public Transform northEast;
    public Transform northWest;
    public Transform southEast;
    public Transform southWest;

    [Space]
    public Transform container;
    /// <summary>
    /// Icons that stay visible (|angle| up to about π/2) land within ±width/2, so this is the bar
    /// width less the 7.5 margin on each side.
    /// </summary>
    private float width;

    [Space]
    public Dictionary<string, Waypoint> waypoints = new Dictionary<string, Waypoint>();
    public Dictionary<string, Waypoint> poles = new Dictionary<string, Waypoint>();

    private float width_offset = 15;  // space on left and right = 7.5

    private void Start() {
        width = GetComponent<RectTransform>().sizeDelta.x - width_offset;
        // Pole entries use the placed icon itself as obj and target the player, so only the offset
        // passed in SetPoles sets their direction; an icon without a CanvasGroup gets no fading.
        poles.Add("north", new Waypoint { icon = north, target = player, obj = north, grp = north.GetComponent<CanvasGroup>() });
        poles.Add("south", new Waypoint { icon = south, target = player, obj = south, grp = south.GetComponent<CanvasGroup>() });
        poles.Add("east", new Waypoint { icon = east, target = player, obj = east, grp = east.GetComponent<CanvasGroup>() });
        poles.Add("west", new Waypoint { icon = west, target = player, obj = west, grp = west.GetComponent<CanvasGroup>() });
        poles.Add("northEast", new Waypoint { icon = northEast, target = player, obj = northEast, grp = northEast.GetComponent<CanvasGroup>() });
        poles.Add("northWest", new Waypoint { icon = northWest, target = player, obj = northWest, grp = northWest.GetComponent<CanvasGroup>() });
        poles.Add("southEast", new Waypoint { icon = southEast, target = player, obj = southEast, grp = southEast.GetComponent<CanvasGroup>() });
        poles.Add("southWest", new Waypoint { icon = southWest, target = player, obj = southWest, grp = southWest.GetComponent<CanvasGroup>() });
        SetPoles();
    }

    // Update is called once per frame
    public void Update() {
        SetPoles();
        if (waypoints.Count > 0) {
            // The keys are copied because SetPosition writes back into waypoints while this loop
            // runs.
            List<string> keys = new List<string>(waypoints.Keys);
            foreach (var key in keys) {
                SetPosition(key, Vector3.zero); // there is no additional offset here
            }
        }
    }

    private void SetPoles() {
        // Each Vector2 offset becomes (x, y, 0). The diagonals have length √2, but Atan2 uses only
        // the direction.
        SetPosition("north", Vector2.up, true);
        SetPosition("south", Vector2.down, true);
        SetPosition("east", Vector2.right, true);
        SetPosition("west", Vector2.left, true);
        SetPosition("northEast", Vector2.up + Vector2.right, true);
        SetPosition("northWest", Vector2.up + Vector2.left, true);
        SetPosition("southEast", Vector2.down + Vector2.right, true);
        SetPosition("southWest", Vector2.down + Vector2.left, true);
    }

    /// <summary>
    /// Returns silently if the key is missing or has no target. The point target + additional is
    /// moved into the player's local space, and Atan2(x, y) gives its signed angle from local +Y
    /// toward +X, in −π..π. The icon's x becomes width·angle/π, so width 300 and angle π/4 give 75;
    /// its y is kept.
    /// </summary>
    void SetPosition(string key, Vector3 additional, bool pole = false) {
        Waypoint waypoint = null;
        if (pole) {
            if (!poles.TryGetValue(key, out waypoint)) return;
        } else {
            if (!waypoints.TryGetValue(key, out waypoint)) return;
        }
        if (waypoint == null || waypoint.target == null) return;
        Vector3 relativePos = player.InverseTransformPoint(waypoint.target.position + additional);
        float angle = Mathf.Atan2(relativePos.x, relativePos.y);
        Vector3 target = Vector3.right * width * 2*angle / (2*Mathf.PI);
        if (waypoint.obj != null) {
            waypoint.obj.localPosition = new Vector3(target.x, waypoint.obj.localPosition.y, 0);
        }
        if (waypoint.grp != null) {
            // 1.58 is just over π/2. Kill(true) completes the fade tween at once, so alpha jumps
            // to its end value in the same frame.
            if (angle < -1.58f || angle > 1.58f) {  // -> out of sight
                waypoint.grp.DOFade(0, .3f).Kill(true);
            } else if (waypoint.grp.alpha < 1) {
                waypoint.grp.DOFade(1, .6f).Kill(true);
            }
        }
        if (pole) {
            poles[key] = waypoint;
        } else {
            waypoints[key] = waypoint;
        }
    }

    /// <summary>
    /// Returns false and changes nothing if the key already exists. Otherwise it instantiates
    /// waypoint.icon under container, keeping local layout, and requires a CanvasGroup on the
    /// result. The icon starts fully transparent.
    /// </summary>
    public bool Add(string key, Waypoint waypoint, bool fade_in = true) {   // fade_in = false -> instant
        if (waypoints.ContainsKey(key)) return false;
        waypoint.obj = Instantiate(waypoint.icon, container, false);
        waypoint.grp = waypoint.obj.GetComponent<CanvasGroup>();
        waypoint.grp.alpha = 0;
        waypoints.Add(key, waypoint);
        if (fade_in) {
            Sequence seq = DOTween.Sequence().Pause();
            seq.Append(waypoint.grp.DOFade(0, .4f)).Kill(true);
            seq.Append(waypoint.grp.DOFade(1, .4f)).SetLoops(4).Kill(true);
            waypoint.grp.DOFade(1, 1).SetDelay(1).OnComplete(delegate(){ seq.Play(); }).Kill(true);
        } else {
            waypoint.grp.alpha = 1;
        }
        return true;
    }

    /// <summary>
    /// Returns null when the key is absent.
    /// </summary>
    public Waypoint Get(string key) {
        Waypoint waypoint  = null;
        waypoints.TryGetValue(key, out waypoint);
        return waypoint;
    }

    /// <summary>
    /// Recolors the icon's Text component and returns false when the key is absent.
    /// </summary>
    public bool SetColor(string key, Color color) {
        Waypoint waypoint = null;
        if (waypoints.TryGetValue(key, out waypoint)) {
            waypoint.obj.GetComponent<Text>().color = color;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Destroys every child of container, including any that were not added through Add.
    /// </summary>
    public void Clear() {
        waypoints.Clear();
        foreach(Transform child in container) {
            Destroy(child.gameObject);
        }
    }

    /// <summary>
    /// The entry is removed before the fade so Update stops placing it; the object is destroyed in
    /// the fade's completion callback.
    /// </summary>
    public bool Remove(string key) {
        Waypoint waypoint  = null;
        waypoints.TryGetValue(key, out waypoint);
        if (waypoint != null) {
            waypoints.Remove(key);
            waypoint.grp.DOFade(0, 1).OnComplete(delegate() { Destroy(waypoint.obj.gameObject); }).Kill(true);
            return true;
        }
        return false;
    }
}
} // namespace CALTADEX
