/*
 * Orbits the camera rigs on each Act. When the controls panel is inactive and the animal moves
 * forward or back by more than 0.1, both rigs ease back to identity; otherwise panel input pitches
 * camRigY and yaws camRigX, with the pitch clamped.
 */
using UnityEngine;

[Prefix("Поворот камеры", null, PrefixAttribute.PrefixType.Show)]
[TargetRefresh(refreshType = RefreshMask.Update)]
public class RotateCamAbility : PassiveAbility
{
    public Transform camRigX;
    public Transform camRigY;
    private MoveAbility moveAbility;
    public override void AbilityStart()
    {
        base.AbilityStart();
        moveAbility = this.GetAbility<MoveAbility>();
    }
    public override void Act()
    {
        if (ControlsPanel.Instance == null)
        {
            return;
        }
        float forward = moveAbility.moveDirection.z;
        if (!ControlsPanel.Instance.active && Mathf.Abs(forward) > 0.1f)
        {
            camRigX.localRotation = Quaternion.Lerp(camRigX.localRotation, Quaternion.identity, Time.deltaTime * 8);
            camRigY.localRotation = Quaternion.Lerp(camRigY.localRotation, Quaternion.identity, Time.deltaTime * 8);
        }
        else
        {
            Vector3 currentVector = ControlsPanel.Instance.currentVector;
            camRigY.Rotate(currentVector.y, 0, 0);
            camRigX.Rotate(0, -currentVector.x, 0);
            var y = camRigY.eulerAngles;
            // Euler x wraps, so values above 180 are negative angles; pitch stays between -40° and
            // 50°.
            if (y.x > 180)
            {
                y.x = Mathf.Clamp(y.x, 320, 360);
            }
            else
            {
                y.x = Mathf.Clamp(y.x, 0, 50);
            }
            camRigY.eulerAngles = y;
            camRigY.localEulerAngles = camRigY.localEulerAngles.XY();
        }
    }
}
