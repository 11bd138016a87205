/*
 * Each frame, rotates this object so that a chosen local axis points along the horizontal
 * direction toward the main camera. Awake only logs an error when no MeshFilter is present; the
 * rotation runs regardless.
 */
using UnityEngine;

public class Billboard : MonoBehaviour {
    public enum EFaceAxis
    {
        X,
        Y,
        Z
    }

    public EFaceAxis axisToFace;
    public bool usePartialTransform = true;

	// Use this for initialization
	void Awake () {
        MeshFilter m = GetComponent<MeshFilter>();
        if ( m == null )
        {
            m = GetComponent<MeshFilter>();
            if (m == null)
            {
                Debug.LogError("Billboard component requires a mesh filter and renderer to work !");
            }
        }
	}
	
	// Update is called once per frame
	void Update () {
        Vector3 cameraPos = Camera.main.transform.position;
        Vector3 lookAt = transform.position;
        Vector3 directionToLook = cameraPos - lookAt;
        // Dropping the height difference keeps the object from tilting toward a camera above it.
        directionToLook.y = 0;
        directionToLook.Normalize();

        Quaternion rotation = Quaternion.identity;

        if ( axisToFace == EFaceAxis.X )
        {
            if ( usePartialTransform )
            {                
                Vector3 upVector = new Vector3(0, 1, 0);
                Vector3 rightVector = Vector3.Cross(directionToLook, upVector);
                // E.g. with the camera along +Z, right becomes -X, so local +Z points along -X and
                // local +X faces the camera, with local +Y kept world up.
                rotation = Quaternion.LookRotation(rightVector, upVector);
            }
            else
            {
                // Shortest rotation from identity that turns local +X onto the direction.
                rotation = Quaternion.FromToRotation(new Vector3(1, 0, 0), directionToLook);
            }
        }
        else if (axisToFace == EFaceAxis.Y)
        {
            if (usePartialTransform)
            {
                // Local +Y faces the camera and local +Z points straight down.
                rotation = Quaternion.LookRotation(new Vector3(0, -1, 0), directionToLook );
            }
            else
            {
                rotation = Quaternion.FromToRotation(new Vector3(0, 1, 0), directionToLook);
            }
        }
        else if (axisToFace == EFaceAxis.Z)
        {
            if (usePartialTransform)
            {
                rotation = Quaternion.LookRotation(directionToLook, new Vector3(0, 1, 0));
            }
            else
            {
                rotation = Quaternion.FromToRotation(new Vector3(0, 0, 1), directionToLook);
            }
        }

        transform.rotation = rotation;
	}
}
