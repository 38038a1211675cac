/*
 * Drives a province map animation. Trigger_01 sets "Exit_P_0" plus provinceId on the camera, so 3
 * gives "Exit_P_03".
 */
using UnityEngine;

public class P_Map : MonoBehaviour {
    public Animator animator;
    public P_Camera _camera;
    int cameraLayer = 31;
    public int provinceId;

    void Trigger_01() {
        if (_camera != null) {
            _camera.animator.SetBool("Exit_P_0" + provinceId, true);
        }
	}

    void Start () {
        animator = GetComponent<Animator>();
    }
	
	void Update () {
		
	}
}
