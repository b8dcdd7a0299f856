/*
 * SerializableCamera records a camera's position and rotation and round-trips them through a
 * two-key JSON dictionary. Each value is parsed into a local and assigned only when its own step
 * succeeds.
 */
using UnityEngine;
using System.Collections.Generic;

using DraleVik;
using ZalraDor;

/// <summary>
/// A serializable snapshot of the state of the camera at one point in time.
/// </summary>
public class SerializableCamera : IJSONable
{
    #region JSONKeys

    const string kPosition = "position";
    const string kRotation = "rotation";
    const string kVersion = "version";

    #endregion   //  JSONKeys

    #region lifecycle

    public SerializableCamera()
    {
        version = 1;
        Position = Vector3.zero;
        Rotation = Quaternion.identity;
    }

    /// <summary>
    /// Copies the controller's pose once; later camera moves do not change this snapshot.
    /// </summary>
    public SerializableCamera(ICameraController cameraController)
    {
        version = 1;
        Position = cameraController.Position;
        Rotation = cameraController.Rotation;
    }

    #endregion   //  lifecycle
    #region IJSONable interface implementation

    public object JSONable(IJSONHelper jsonHelper)
    {
        Dictionary<string, object> jsonDict = new Dictionary<string, object>();
        jsonDict.Add(kPosition, jsonHelper.JSONable(Position));
        jsonDict.Add(kRotation, jsonHelper.JSONable(Rotation));

        return jsonDict;
    }

    public bool TryDeserialize(object jsonObject, IJSONHelper jsonHelper)
    {
        bool success = false;
        Dictionary<string, object> jsonDict = jsonObject as Dictionary<string, object>;
        if (jsonDict != null)
        {
            Vector3 v = Vector3.zero;
            // Position is assigned only on success, and the rotation is attempted only after it,
            // so a false result can still leave a new Position alongside the old Rotation.
            success = jsonHelper.DeserializeVector3(jsonDict, kPosition, out v);
            if (success)
            {
                Position = v;
            }

            Quaternion q = Quaternion.identity;
            if (success)
            {
                success = jsonHelper.DeserializeQuaternion(jsonDict, kRotation, out q);
            }
            if (success)
            {
                Rotation = q;
            }
        }
        return success;
    }
    #endregion   //  IJSONable interface implementation
    #region properties

    /// <summary>
    /// The private setters mean the pose changes only through a constructor or TryDeserialize.
    /// </summary>
    public Vector3 Position { get; private set; }

    public Quaternion Rotation { get; private set; }

    #endregion   //  properties
    #region variables

    private int version;

    #endregion  //  variables
}
