/*
 * Copies the source's local scale onto every target in LateUpdate, and once on enable so the
 * targets match before the first frame.
 */
using UnityEngine;

public class ScaleMatcher : MonoBehaviour {
    public Transform sourceTransform;
    public Transform[] targetTransforms;

    private void LateUpdate() {
        foreach(Transform t in targetTransforms) {
            t.localScale = sourceTransform.localScale;
        }
    }

    private void OnEnable() {
        foreach(Transform t in targetTransforms) {
            t.localScale = sourceTransform.localScale;
        }
    }
}
