/*
 * Declares the tanka controller steps as virtual methods that do nothing, with both word getters
 * returning an empty string, so a subclass such as TankaController overrides only the steps it
 * uses. ShowTankaSlideIn is not overridden there.
 */
using UnityEngine;

public class TankaControllerBase : MonoBehaviour
{
    protected virtual void TankaFinish()
    {
    }

    protected virtual void ChangeStateToTankaFailed()
    {
    }

    protected virtual void ChangeStateToTankaSuccess()
    {
    }

    protected virtual void TankaTimeOver()
    {
    }

    protected virtual void Clear()
    {
    }

    protected virtual void ChangeStateToTankaShow(MenchiDrawerBean bean)
    {
    }

    protected virtual void HideTankaFukidashi()
    {
    }

    protected virtual void ShowTangoWord()
    {
    }

    protected virtual void ShowTankaSlideIn()
    {
    }

    protected virtual void HideTankaSlideIn()
    {
    }

    public virtual string GetTankaWord()
    {
        return string.Empty;
    }

    public virtual string GetFailWord()
    {
        return string.Empty;
    }
}
