/*
 * Moves the camera by pan and zoom from three sources: two-finger touch through TouchScript's
 * MetaGesture events, the mouse wheel and buttons, and the gamepad right stick. Start puts a new
 * "CameraPanner" transform between the camera and its parent, and only that panner is moved.
 * HandlePanZoom turns each input delta into a goal position, CameraPos, and clips it with a
 * CameraFrustumLimit or CameraBounds found in the scene. Update copies CameraPos onto the panner
 * while any input or scripted zoom is active and records the velocity; when no input is active it
 * lets the panner coast on that velocity with damping. SetCameraZoom starts a smoothed zoom toward
 * a zoom percentage. Shakes are applied last each frame to the camera itself, under the panner.
 */
using UnityEngine;
using TouchScript;
using TouchScript.Gestures;
using TouchScript.Layers;
using TouchScript.Clusters;
using System.Collections.Generic;

public class GestureRecognized : MonoBehaviour
{
    public bool DisableCameraPan;
    public bool DisableCameraZoom;
    public bool DisableCameraAutoSlide;
    
    private bool IsPanning;
    private bool IsPanningMouse;
    private bool IsPanningGamePad;
    private Vector3 PrevMousePos;
        
    private float CameraZoom;
    private Vector3 CameraPos;
    private CameraBounds BoundsLimit;
    private CameraFrustumLimit FrustumLimit;
    private Transform PanTrans;

    void Start()
    {
        // Puts the camera on the "Drops" layer and limits its CameraLayer mask to the Characters
        // and Drops bits, for example (1 << 8) | (1 << 9) when those layers are 8 and 9.
        if (camera)
        {
            int DropsLayer = LayerMask.NameToLayer("Drops");
            camera.gameObject.layer = DropsLayer;
            camera.GetComponent<CameraLayer>().LayerMask  = (1 << LayerMask.NameToLayer("Characters")) |
                                                             (1 << DropsLayer);
            camera.depthTextureMode = DepthTextureMode.Depth;
        }
        
        IsPanning = false;
        IsPanningMouse = false;
        
        MetaGesture MG = GetComponent<MetaGesture>();
        if (MG)
        {
            MG.TouchPointBegan += HandleTouchPointBegan;
            MG.TouchPointMoved += HandleTouchPointMoved;
            MG.TouchPointEnded += HandleTouchPointEnded;
        }
        BoundsLimit = FindObjectOfType(typeof(CameraBounds)) as CameraBounds;
        FrustumLimit = FindObjectOfType(typeof(CameraFrustumLimit)) as CameraFrustumLimit;

        // The panner copies the camera's local pose, and then the camera is reparented under it.
        // Unity keeps the world pose when the parent changes, so the camera ends at zero local
        // offset and all later pan and zoom moves the panner.
        PanTrans = (new GameObject("CameraPanner")).transform;
        PanTrans.parent = transform.parent;
        PanTrans.localPosition = transform.localPosition;
        PanTrans.localRotation = transform.localRotation;
        Game.Instance.CameraPanner = PanTrans;
        transform.parent = PanTrans;
        transform.localScale = Vector3.one;
        
        // CameraPos is the goal position for the panner; at this point it equals both the camera's
        // and the panner's world position.
        CameraPos = transform.position;
        if (FrustumLimit)
        {
            // For each zoom height, casts the camera's forward ray onto a horizontal plane at that
            // height and stores the hit distance as a local z offset. The first entry is later
            // used by ToggleCameraZoom and CameraZoomIn.
            for (int ZoomIdx = 0; ZoomIdx < FrustumLimit.ZoomHeights.Count; ZoomIdx++)
            {
                Plane FrustumPlane = new Plane(Vector3.up, new Vector3(0.0f, FrustumLimit.ZoomHeights[ZoomIdx], 0.0f));
                float PlaneDist;
                FrustumPlane.Raycast(new Ray(transform.position, transform.forward), out PlaneDist);
                CameraLocalZoomPos.Add(new Vector3(0.0f, 0.0f, PlaneDist));
            }
            ZoomPct = FrustumLimit.CalcZoomPct(CameraPos);
        }
        else
        {
            // Without a frustum limit, one zero entry is added so that index 0 is still valid for
            // the zoom-step methods.
            CameraLocalZoomPos.Add(Vector3.zero);
        }
    }
    
    /// <summary>
    /// A new touch resets panning and turns it back on only when exactly two touches are down and
    /// there is a limiter to clip against.
    /// </summary>
    void HandleTouchPointBegan(object sender, MetaGestureEventArgs e)
    {
        IsPanning = false;
        
        MetaGesture gesture = sender as MetaGesture;
        if (gesture != null && (gesture.ActiveTouches.Count == 2 && !IsPanning))
        {
            if (BoundsLimit != null || FrustumLimit != null)
            {
                IsPanning = true;
            }
        }
    }
    
    /// <summary>
    /// Exactly two touches keep or start panning; any other count stops it. The first two-finger
    /// move only sets IsPanning, so movement is applied from the following move on.
    /// </summary>
    void HandleTouchPointMoved(object sender, MetaGestureEventArgs e)
    {
        MetaGesture gesture = sender as MetaGesture;
        if (gesture != null && (gesture.ActiveTouches.Count == 2))
        {
            if (IsPanning)
            {
                // Delta is how far the centre of the two touches moved. Zoom is the change in
                // finger spacing, so fingers going from 100 px to 110 px apart give +10.
                Vector2 Delta = Clusters.Get2DCenterPosition(gesture.ActiveTouches) - Clusters.GetPrevious2DCenterPosition(gesture.ActiveTouches);
                
                float NewZoom = (gesture.ActiveTouches[0].Position - gesture.ActiveTouches[1].Position).magnitude;
                float PrevZoom = (gesture.ActiveTouches[0].PreviousPosition - gesture.ActiveTouches[1].PreviousPosition).magnitude;
                float Zoom = NewZoom - PrevZoom;
                
                if (DisableCameraPan) { Delta = Vector2.zero; }
                if (DisableCameraZoom) { Zoom = 0.0f; }
                
                // Only the larger of pan and pinch is kept for each event. A 3 px centre move with
                // a +10 px pinch compares 9 against 100, so the pan is dropped; on a tie the pan
                // wins.
                if (Delta.sqrMagnitude >= Zoom * Zoom)
                    Zoom = 0.0f;
                else
                    Delta = Vector2.zero;
                
                HandlePanZoom(Delta * CameraPanMult, Zoom * CameraZoomMult);
            }
            else if (BoundsLimit != null || FrustumLimit != null)
            {
                IsPanning = true;
            }
        }
        else
        {
            IsPanning = false;
        }
    }
    
    /// <summary>
    /// Lifting one finger of three still leaves two, so panning continues without a fresh Began
    /// event.
    /// </summary>
    void HandleTouchPointEnded(object sender, MetaGestureEventArgs e)
    {
        IsPanning = false;
        
        MetaGesture gesture = sender as MetaGesture;
        if (gesture != null && gesture.ActiveTouches.Count == 2)
        {
            IsPanning = true;
        }
    }
    
    /// <summary>
    /// While time is paused no movement is queued, and CameraPanCount is not incremented.
    /// </summary>
    void HandlePanZoom(Vector3 Delta, float Zoom)
    {
        if (Time.timeScale == 0.0f)
            return;
        
        // Dividing by the screen height makes the pan the same share of the screen at any
        // resolution: a 54 px delta on a 1080 px screen becomes 0.05.
        Delta /= Screen.height;
        
        if ((FrustumLimit != null) || (BoundsLimit != null))
        {
            // A scripted zoom started by SetCameraZoom is cancelled only by input that pinches
            // inward (negative zoom) while also panning.
            if (IsZooming && Zoom < 0.0f && Delta != Vector3.zero)
            {
                IsZooming = false;
            }
            
            Transform CamTrans = PanTrans;
            // Only the panner's yaw is used, so the drag maps onto the horizontal XZ plane
            // whatever the camera's pitch. The sign is flipped so the camera moves opposite to the
            // drag.
            Quaternion CamRot = Quaternion.Euler(0.0f, CamTrans.eulerAngles.y, 0.0f);
            Matrix4x4 CamDeltaRot = Matrix4x4.TRS(Vector3.zero, CamRot, Vector3.one);
            Vector3 DeltaVec = CamDeltaRot.MultiplyPoint3x4(new Vector3(-Delta.x, 0.0f, -Delta.y));
            Vector3 NewPos = CameraPos + DeltaVec;
            
            if (UseFrustumLimit && FrustumLimit != null)
            {
                // Sliding is passed to ClipPosition only for zero or outward zoom, and only when
                // one of the disable flags is set.
                bool IsSliding = Zoom >= 0.0f && (DisableCameraPan || DisableCameraZoom || DisableCameraAutoSlide);
                
                CameraZoom += Zoom;
                // Normal zoom moves along the panner's forward axis; otherwise the zoom moves
                // along the line from the frustum limit's own position through the new position.
                if (UseNormalZoom)
                {
                    NewPos += CamTrans.TransformDirection(Vector3.forward * Zoom);
                }
                else
                {
                    NewPos += (NewPos - FrustumLimit.transform.position).normalized * Zoom;
                }
                NewPos = FrustumLimit.ClipPosition(CameraPos, NewPos, IsSliding);
                ZoomPct = FrustumLimit.CalcZoomPct(NewPos);
            }
            else if (BoundsLimit != null)
            {
                NewPos = BoundsLimit.ClipPosition(CameraPos, NewPos);
            }
            // Only the goal changes here; Update moves the panner to it.
            CameraPos = NewPos;
        }
        // Incremented on every call that reaches this point, including calls made when no limiter
        // exists.
        Game.Instance.CameraPanCount++;
    }
    
    void Update()
    {
        if (Time.timeScale == 0.0f)
            return;

        if ((FrustumLimit != null) || (BoundsLimit != null))
        {
            // The clipped flag is read and then cleared each frame, so WasClipped reflects only
            // clipping since the last Update; it triples the scripted zoom speed.
            bool WasClipped = false;
            if (FrustumLimit != null)
            {
                WasClipped = FrustumLimit.Clipped;
                FrustumLimit.Clipped = false;
            }
            
            float Zoom = Input.GetAxis("mouse z") * 10.0f * CameraZoomMult;
            Vector3 Delta = Vector3.zero;
            // The right button drags vertically to zoom and the middle button drags to pan; when
            // both are held, the right button wins. PrevMousePos is captured on the first held
            // frame, so that frame adds no movement.
            if (Input.GetMouseButton(2) || Input.GetMouseButton(1))
            {
                if (!IsPanningMouse)
                {
                    IsPanningMouse = true;
                    PrevMousePos = Input.mousePosition;
                }
                
                if (Input.GetMouseButton(1))
                {
                    Zoom = -(Input.mousePosition.y - PrevMousePos.y) * CameraZoomMult;
                }
                else
                {
                    Delta = (Input.mousePosition - PrevMousePos) * CameraPanMult;
                }
            }
            else
            {
                IsPanningMouse = false;
            }

            InControl.InputDevice ActiveDevice = InControl.InputManager.ActiveDevice;
            Vector2 StickPos = ActiveDevice.RightStick.Vector;
            if (StickPos != Vector2.zero)
            {
                // Stick input replaces any mouse pan this frame. Multiplying by deltaTime keeps
                // the speed per second, and the negative factor flips its direction.
                Delta = StickPos * CameraPanMult * -1000.0f * Time.deltaTime;
                IsPanningGamePad = true;
            }
            else
            {
                IsPanningGamePad = false;
            }

            // Scripted zoom smooth-damps the goal toward the frustum limit's position for
            // ZoomPctGoal. It then uses the forward component of that point in panner space as
            // this frame's zoom step, and ends only when that component is exactly zero.
            if (IsZooming && UseFrustumLimit && FrustumLimit != null)
            {
                float VelMult = WasClipped ? 3.0f : 1.0f;
                
                Vector3 TargetPos = FrustumLimit.GetZoomPosition(PanTrans, ZoomPctGoal);
                Vector3 NewPos = Vector3.SmoothDamp(CameraPos, TargetPos,
                                                     ref CameraVelZoom, CameraZoomTime,
                                                     CameraZoomSpeed * VelMult);
                Zoom = PanTrans.InverseTransformPoint(NewPos).z;
                IsZooming = Zoom != 0.0f;
            }

            if (DisableCameraPan) { Delta = Vector2.zero; }
            if (DisableCameraZoom) { Zoom = 0.0f; }
            
            // HandlePanZoom is called only when there is something to apply, so CameraPanCount
            // does not grow on idle frames.
            if (Delta != Vector3.zero || Zoom != 0.0f)
            {
                HandlePanZoom(Delta, Zoom);
            }
            
            // Saving the position after it is used makes each frame's mouse delta cover just that
            // frame.
            if (IsPanningMouse)
            {
                PrevMousePos = Input.mousePosition;
            }
        }

        // While any input or scripted zoom is active, the panner snaps to the goal and the
        // velocity is the distance over the frame: 2 units in 0.02 s gives 100 units/s, capped at
        // CameraMaxSpeed.
        if (IsPanning || IsPanningMouse || IsPanningGamePad || IsZooming)
        {
            Vector3 TravelDist = CameraPos - PanTrans.position;
            CameraVel = TravelDist / Time.deltaTime;
            PanTrans.position = CameraPos;
            
            if (CameraVel.sqrMagnitude > CameraMaxSpeed * CameraMaxSpeed)
            {
                CameraVel = CameraVel.normalized * CameraMaxSpeed;
            }
        }
        else
        {
            // With no input, the panner coasts on its last velocity, is clipped like manual moves,
            // and then loses CameraVelDamp of speed per frame, not per second. At 10 units/s and
            // 0.25 it stops after 40 frames.
            CameraPos = PanTrans.position + (CameraVel * Time.deltaTime);
            if (UseFrustumLimit && (FrustumLimit != null))
            {
                bool IsSliding = (DisableCameraPan || DisableCameraZoom || DisableCameraAutoSlide);
                CameraPos = FrustumLimit.ClipPosition(PanTrans.position, CameraPos, IsSliding);
                ZoomPct = FrustumLimit.CalcZoomPct(CameraPos);
            }
            else if (BoundsLimit != null)
            {
                CameraPos = BoundsLimit.ClipPosition(PanTrans.position, CameraPos);
            }
            
            PanTrans.position = CameraPos;
            
            CameraVel = Vector3.MoveTowards(CameraVel, Vector3.zero, CameraVelDamp);
        }

        // Shakes move the camera itself, not the panner, so they add on top of panning.
        UpdateCameraShake(transform);
    }
    
    private Vector3 CameraVel = Vector3.zero;
    public float CameraVelDamp = 0.25f;
    public float CameraMaxSpeed = 500.0f;
    public float CameraPanMult = 0.05f;
    public float CameraZoomMult = 0.05f;
    
    public bool UseFrustumLimit = true;
    public bool UseNormalZoom = true;
    private List<Vector3> CameraLocalZoomPos = new List<Vector3>();
    /// <summary>
    /// -1 means no preset zoom step is selected; CameraZoomIn steps from it to index 0.
    /// </summary>
    private int CameraZoomIdx = -1;
    public float ZoomPct = 0.0f;
    
    public bool IsZooming = false;
    private Vector3 CameraZoomPos = Vector3.zero;
    private Vector3 CameraZoomGoal = Vector3.zero;
    private Vector3 CameraVelZoom = Vector3.zero;
    public float CameraZoomSpeed = 50.0f;
    public float CameraZoomTime = 0.15f;
    /// <summary>
    /// This value is only used while IsZooming is true; SetCameraZoom sets both together.
    /// </summary>
    public float ZoomPctGoal = -1.0f;
    
    /// <summary>
    /// A zero goal stands for "off". When the first preset is itself zero, as with no frustum
    /// limit, the goal stays zero and every call takes the else branch again.
    /// </summary>
    private void ToggleCameraZoom()
    {
        if (CameraZoomGoal != Vector3.zero)
        {
            CameraZoomGoal = Vector3.zero;
            CameraZoomIdx = -1;
        }
        else
        {
            CameraZoomGoal = CameraLocalZoomPos[0];
            CameraZoomIdx = 0;
        }
    }
    
    /// <summary>
    /// Steps to the next preset and stays on the last one once reached; with a single entry every
    /// call selects index 0.
    /// </summary>
    public void CameraZoomIn()
    {
        CameraZoomIdx = Mathf.Min(CameraZoomIdx + 1, CameraLocalZoomPos.Count - 1);
        CameraZoomGoal = CameraLocalZoomPos[CameraZoomIdx];
    }
    
    /// <summary>
    /// Only sets state; the movement happens over the following Update calls until the computed
    /// zoom step reaches zero or touch input cancels it.
    /// </summary>
    public void SetCameraZoom(float ZoomToPct)
    {
        IsZooming = true;
        ZoomPctGoal = ZoomToPct;
    }
    
    #region Camera Shake Interface
    
    private List<CameraShake> ShakeList = new List<CameraShake>();
    
    /// <summary>
    /// Adding the same shake again is ignored, so it is never updated twice in one frame.
    /// </summary>
    public void AddCameraShake(CameraShake Shake)
    {
        if (!ShakeList.Contains(Shake))
        {
            ShakeList.Add(Shake);
        }
    }
    
    /// <summary>
    /// Walks backwards so RemoveAt does not skip an entry. Destroyed shakes are removed at once,
    /// and finished ones are removed after their final update.
    /// </summary>
    private void UpdateCameraShake(Transform CamTrans)
    {
        for (int ShakeIdx = ShakeList.Count - 1; ShakeIdx >= 0; ShakeIdx--)
        {
            bool CanRemove = true;
            CameraShake Shake = ShakeList[ShakeIdx];
            if (Shake)
            {
                Shake.UpdateCamera(CamTrans, Time.deltaTime);
                CanRemove = Shake.IsFinished;
            }
            if (CanRemove)
            {
                ShakeList.RemoveAt(ShakeIdx);
            }
        }
    }
    #endregion Camera Shake Interface
}
