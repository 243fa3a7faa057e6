/// <summary>
/// 监测电机检测器
/// </summary>
public class Monitoring : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// The same script serves two trigger objects told apart by name. WarningMotor raises a warning
    /// once, until it clears, and DeadMotor ends the game unless PieceSystem reports firing.
    /// </summary>
    void OnTriggerEnter(UnityEngine.Collider c_other)
    {
        if (this.gameObject.name == "WarningMotor")
        {
            if (!GameAttribute.Warning && !GameAttribute.Deaded)
            {
                GameAttribute.Warning = true;
                GameController.Instance.DoWarning();
            }
        }
        if (this.gameObject.name == "DeadMotor")
        {
            if (!GameAttribute.Deaded && !PieceSystem.Instance.firing)
            {
                GameAttribute.Warning = false;
                GameAttribute.Deaded = true;
                GameController.Instance.GameFinish();
                WipeOutBlock.Instance.StopHourglass();
            }
        }
    }
}
