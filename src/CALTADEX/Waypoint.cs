/*
 * Plain data holder that groups three Unity transforms and one canvas group.
 */
namespace CALTADEX {
    public class Waypoint {
        public UnityEngine.Transform icon;
        public UnityEngine.Transform target;
        public UnityEngine.Transform obj;
        public UnityEngine.CanvasGroup grp;
    }
}
