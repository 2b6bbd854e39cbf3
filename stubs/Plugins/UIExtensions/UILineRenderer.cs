// Stand-in for Unity UI Extensions' UILineRenderer (UnityEngine.UI.Extensions): a UI graphic holding a polyline's points (nothing is drawn).
using System.Globalization;
using System.Linq;

namespace UnityEngine.UI.Extensions
{
    /// <summary>A line through Points in the element's local space; callers may change the points in place.</summary>
    public class UILineRenderer : MaskableGraphic, IScriptDescribed
    {
        [SerializeField] Vector2[] m_points = new Vector2[2];

        public Vector2[] Points
        {
            get => m_points;
            set => m_points = value ?? new Vector2[0];
        }

        string IScriptDescribed.ScriptDescribe() =>
            "points=" + string.Join(" ", m_points.Select(p => "(" + p.x.ToString("0.##", CultureInfo.InvariantCulture) + "," + p.y.ToString("0.##", CultureInfo.InvariantCulture) + ")"));
    }
}
