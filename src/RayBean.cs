/*
 * Holds the three points of a guide ray: where it starts, where it first ends and where its
 * reflected segment ends. CharacterGuide reads them after each bounce calculation, and every point
 * can be replaced after construction.
 */
using UnityEngine;

public class RayBean {
    private Vector3d rayStart;
    private Vector3d rayEnd;
    private Vector3d reflectEnd;

    public RayBean(Vector3d start, Vector3d end, Vector3d rEnd) {
		this.rayStart = start;
		this.rayEnd = end;
        this.reflectEnd = rEnd;
	}

    public Vector3d RayStart {
        get {
            return this.rayStart;
        }

        set {
            rayStart = value;
        }
    }

    public Vector3d RayEnd {
        get {
            return rayEnd;
        }

        set {
            rayEnd = value;
        }
    }

    public Vector3d ReflectEnd {
        get {
            return reflectEnd;
        }

        set {
            reflectEnd = value;
        }
    }
};
