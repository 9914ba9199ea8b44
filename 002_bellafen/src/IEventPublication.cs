using System;

/// <summary>
/// The untyped side of an EventPublication, through which EventBus reaches a publication whose
/// payload type it only knows at run time.
/// </summary>
public interface IEventPublication
{
    void Subscribe(EventHandler handler);

    void Unsubscribe(EventHandler handler);

    void Fire(object sender, EventArgs args);
}
