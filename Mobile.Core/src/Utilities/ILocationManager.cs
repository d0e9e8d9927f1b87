/*
 * Models location updates as an observer pattern: a manager starts and stops updates, a subject
 * takes subscribers, and each observer receives a LocationPositionEvent.
 */
namespace Mobile.Core.Utilities;

public interface ILocationManager
{
    void StartLocationUpdates();
    void StopLocationUpdates();
}

public interface ILocationSubject
{
    void Subscribe(ILocationObserver observer);
    void Unsubscribe(ILocationObserver observer);
}

public interface ILocationObserver
{
    void Update(LocationPositionEvent lpe);
}

public enum LocationPositionEventType
{
    Location,
    Error
}
