/*
 * Gives other code static access to this input module's pointer data; inst is set in Awake, so
 * GetPointerEventData throws a null reference before Awake runs.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class CustomInputModule : StandaloneInputModule 
{
    public static CustomInputModule inst;
    public static PointerEventData GetPointerEventData(int pointerId = -1)
    {
        PointerEventData ped;
        inst.GetPointerData(pointerId, out ped, true);
        return ped;
    }
    protected override void Awake()
    {
        base.Awake();
        inst = this;
    }
}
