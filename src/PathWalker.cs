/*
 * Moves this object toward each path point in turn, each point raised by offset, while turning to
 * face it.
 */
using System;
using UnityEngine;

public class PathWalker : MonoBehaviour {
    public Action onPathComplete;

    public float moveSpeed;
    public float facingSpeed;
    public Transform[] path;

    Vector3 startPosition;

    public Vector3 offset = new Vector3(0, 0.01f, 0);

    int index;

    private void Awake() {
        startPosition = transform.position;
    }

    private void Update() {
        Vector3 pathPos = path[index].position + offset;
        transform.position = Vector3.MoveTowards(transform.position, pathPos, moveSpeed * Time.deltaTime);
        transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(pathPos - transform.position, Vector3.up), facingSpeed * Time.deltaTime);

        if (Vector3.Distance(transform.position, pathPos) < 1f) {
            index++;

            if (index == path.Length) {
                // Deactivating runs OnDisable, so the start position and index are already reset
                // when onPathComplete runs, and reactivating restarts the walk.
                gameObject.SetActive(false);
                if (onPathComplete != null)
                    onPathComplete();
            }
        }
    }

    void OnDisable() {
        transform.position = startPosition;
        index = 0;
    }
}
