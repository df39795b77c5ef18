/*
 * Resizes an orthographic camera at each mission start so every score cell fits. It measures how
 * far score cells reach from cell 0 on each axis and widens the view once that span passes fixed
 * thresholds.
 */
using UnityEngine;

namespace Dalronor.Game
{
    [RequireComponent(typeof(Camera))]
    public class DynamicCamera : MonoBehaviour
    {
        // Cached components
        Camera m_cam;

        void Awake()
        {
            // Caching
            m_cam = this.gameObject.GetComponent<Camera>();
            if (m_cam == null)
            {
                Debug.LogWarning("Camera component not found");
                this.enabled = false;
            }

            RendalioRes.RSUnitySingleton<GameMgr>.Instance.MissionStartHandler += OnMissionStart;
        }

        void OnDestroy()
        {
            RendalioRes.RSUnitySingleton<GameMgr>.Instance.MissionStartHandler -= OnMissionStart;
        }

        void OnMissionStart()
        {
            var grid = RendalioRes.RSUnitySingleton<GameMgr>.Instance.GetMap();
            var cells = RendalioRes.RSUnitySingleton<GameMgr>.Instance.GetScoreSet();
            // Returning on an empty set keeps the 9999 sentinels out of the size math.
            if (cells.Count <= 0) return;

            int minX = 9999, maxX = -9999, minY = 9999, maxY = -9999;

            foreach (var cell in cells)
            {
                minX = (cell.x < minX) ? cell.x : minX;
                maxX = (cell.x > maxX) ? cell.x : maxX;
                minY = (cell.y < minY) ? cell.y : minY;
                maxY = (cell.y > maxY) ? cell.y : maxY;
            }

            // Twice the farthest reach from cell 0 on each axis, e.g. x in -3..2 gives w 6 and y
            // in -5..8 gives h 16.
            int w = Mathf.Max(Mathf.Abs(minX), maxX) * 2;
            int h = Mathf.Max(Mathf.Abs(minY), maxY) * 2;

            ReZoom(w, h);
        }

        void ReZoom(int w, int h)
        {
            const int THRESHOLD_W = 7;
            const int THRESHOLD_H = 14;

            int offset = 0;
            if(w > THRESHOLD_W || h > THRESHOLD_H)
            {
                // With w 6 and h 16 this is max(-1, 2) = 2, so orthographicSize becomes 5 + 1 = 6;
                // when both stay within their thresholds, the base size 5 is kept.
                offset = Mathf.Max(w - THRESHOLD_W, h - THRESHOLD_H);
            }

            if(offset > 0)
            {
                m_cam.orthographicSize = 5f + offset / 2f;
            }
            else
            {
                m_cam.orthographicSize = 5f;
            }
        }
    }
}
