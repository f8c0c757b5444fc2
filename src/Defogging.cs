/*
 * Lets the user draw strokes that fade away. Pressing starts a new LineRenderer, dragging adds
 * world-space points at a fixed depth before the camera, and each point expires after
 * pointLifetime. Every frame, all strokes are aged, expired points are dropped, and released
 * strokes left empty are destroyed. A width curve is rebuilt so each stroke thins where points
 * near expiry. Update handles press and release edges first, then aging, then adding a point.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

public class Defogging : MonoBehaviour
{
    [SerializeField]
    private float distanceBetweenPoints = 0.5f;
    [SerializeField]
    private float distanceToCamera = 10f;
    [SerializeField]
    private Camera cam;
    [SerializeField]
    private Material lineMaterial;
    [SerializeField]
    private float lineWidth = 0.125f;
    [SerializeField]
    private float pointLifetime = 2f;
    [SerializeField]
    private float fadeDuration = 1f;
    
    private readonly List<LineData> _lines = new();
    private LineData _currentLine;
    private Vector2 _lastPoint;

    /// <summary>
    /// Set by the input callbacks and compared with _wasClicking in Update to find press and
    /// release edges.
    /// </summary>
    private bool _cursorClick;
    private bool _wasClicking;
    private Vector2 _cursorPos;
    
    private class LineData
    {
        public readonly LineRenderer lineRenderer;
        public readonly List<PointData> points = new();
        
        public LineData(LineRenderer lr)
        {
            lineRenderer = lr;
        }
    }

    private class PointData
    {
        public readonly Vector3 position;
        public readonly float creationTime;
        
        public PointData(Vector3 pos, float time)
        {
            position = pos;
            creationTime = time;
        }

        /// <summary>
        /// Returns 1 until the last fadeDuration seconds of life, then falls linearly to 0. With
        /// lifetime 2 and fade 1, an age of 1.5 gives 0.5.
        /// </summary>
        public float GetAlpha(float currentTime, float lifetime, float fadeDuration)
        {
            float age = currentTime - creationTime;
            float fadeStart = lifetime - fadeDuration;
            
            if (age <= fadeStart) return 1f;
            
            float fadeProgress = (age - fadeStart) / fadeDuration;
            return 1f - Mathf.Clamp01(fadeProgress);
        }
    }

    private void OnClick(InputValue value)
    {
        _cursorClick = value.Get<float>() > 0.5f;
    }

    private void OnPoint(InputValue value)
    {
        _cursorPos = value.Get<Vector2>();
    }

    private void Update()
    {
        if (_cursorClick)
        {
            if (!_wasClicking)
            {
                StartNewLine();
            }
        }
        else if (_wasClicking)
        {
            // Dropping the current line lets it be destroyed once its points expire.
            _currentLine = null;
        }
        
        _wasClicking = _cursorClick;
        UpdateAllLines();

        if (!_cursorClick || _currentLine == null) return;
        
        // Distance is in screen pixels, since both points are cursor positions.
        if (Vector2.Distance(_cursorPos, _lastPoint) >= distanceBetweenPoints)
        {
            AddPointToLine(_cursorPos);
        }
    }

    private void StartNewLine()
    {
        // Same layer as this object, so the stroke follows the same rendering layer rules.
        var lineObj = new GameObject { layer = gameObject.layer };
        lineObj.transform.SetParent(transform);
        
        var lr = lineObj.AddComponent<LineRenderer>();
        lr.material = lineMaterial;
        lr.startWidth = lineWidth;
        lr.endWidth = lineWidth;
        lr.positionCount = 0;
        lr.useWorldSpace = true;
        lr.numCapVertices = 8;

        _currentLine = new LineData(lr);
        _lines.Add(_currentLine);
        // An infinite last point makes the first distance check pass, so a press records a point
        // on the first frame it can.
        _lastPoint = Vector2.positiveInfinity;
    }

    private void AddPointToLine(Vector2 cursorPosition)
    {
        if (_currentLine == null) return;
        
        // The z value places the point distanceToCamera units in front of the camera.
        var pos = cam.ScreenToWorldPoint(new Vector3(cursorPosition.x, cursorPosition.y, distanceToCamera));
        _currentLine.points.Add(new PointData(pos, Time.time));
        
        UpdateLineRenderer(_currentLine);
        _lastPoint = cursorPosition;
    }

    private void UpdateAllLines()
    {
        float time = Time.time;
        // Iterating backwards lets RemoveAt drop items without skipping the next one.
        for (int i = _lines.Count - 1; i >= 0; i--)
        {
            var line = _lines[i];
            // A stroke just begun has no points yet and nothing to age.
            if (line == _currentLine && line.points.Count == 0) continue;
            
            bool removed = false;
            for (int pi = line.points.Count - 1; pi >= 0; pi--)
            {
                // Only points strictly older than pointLifetime are removed, so a point goes just
                // after its width reaches zero.
                if (time - line.points[pi].creationTime > pointLifetime)
                {
                    line.points.RemoveAt(pi);
                    removed = true;
                }
            }

            // The current line stays while the press lasts, even once all its points have expired,
            // so moving on draws into it.
            if (line.points.Count == 0 && line != _currentLine)
            {
                Destroy(line.lineRenderer.gameObject);
                _lines.RemoveAt(i);
            }
            else
            {
                if (removed) UpdateLineRenderer(line);
                UpdatePointWidths(line);
            }
        }
    }

    private void UpdateLineRenderer(LineData line)
    {
        line.lineRenderer.positionCount = line.points.Count;
        for (int i = 0; i < line.points.Count; i++)
        {
            line.lineRenderer.SetPosition(i, line.points[i].position);
        }
    }

    private void UpdatePointWidths(LineData line)
    {
        if (line.points.Count == 0) return;
        
        float time = Time.time;
        var curve = new AnimationCurve();
        
        for (int i = 0; i < line.points.Count; i++)
        {
            // Keys are spread evenly by index, not by distance, and a single point gets a key at
            // 0.
            float posOnCurve = (line.points.Count > 1) ? (float)i / (line.points.Count - 1) : 0f;
            float width = line.points[i].GetAlpha(time, pointLifetime, fadeDuration);
            curve.AddKey(posOnCurve, width);
        }
        
        line.lineRenderer.widthCurve = curve;
        // The curve holds values from 0 to 1, so the multiplier restores the full width.
        line.lineRenderer.widthMultiplier = lineWidth;
    }
}
