using UnityEngine;

public class MiniMapCam : MonoBehaviour {
    public Transform target;
    private Vector3 tempPos;
    // Use this for initialization
    void Start () {
        tempPos = target.position;
	}

    // Update is called once per frame
    void Update()
    {
        // The camera follows the target's x and z and stays 30 units above it every frame.
        tempPos = target.position;
        tempPos.y = target.position.y + 30;
        transform.position = tempPos;
    }
}
