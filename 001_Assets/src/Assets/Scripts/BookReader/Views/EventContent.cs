/*
 * Node that hands control to a named read event and waits for it to end. OnStart sets the
 * controller's event flags and activates the event. OnUpdate succeeds once the controller reports
 * IsEventOver, then clears IsEnterEvent and dispatches STEP_COMPLETE with the current section's
 * flag.
 */
using BookReader;

public class EventContent : Node
{
    public string eventName;
    public EventContent()
	{

    }

    public override void OnInit()
    {
        base.OnInit();
    }

    protected override void OnStart()
    {
        ARReadController.Instance.IsEnterEvent = true;
        ARReadController.Instance.IsRightEvent = true;
        ARReadController.Instance.IsEventOver = false;
        ARReadController.Instance.ReadEventActive(eventName, true);
        ARPagesController.Instance.LastEventName = eventName;
    }

    protected override Status OnUpdate()
    {
        Status s = Status.Running;
        if (ARReadController.Instance.IsEventOver)
        {           
            s = Status.Success;
            ARReadController.Instance.IsEnterEvent = false;
            ARReadController.Instance.DispatchEvent(ReadEvent.STEP_COMPLETE, ARPagesController.Instance.CurrSection.flag);
        }
        return s;
    }
}
