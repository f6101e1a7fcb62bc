/// <summary>
/// A background job the program starts once and starts again when its input changes (after a
/// sign-in); both calls run the worker's job.
/// </summary>
internal abstract class BackgroundWorkerBase
{
    public void Start()
    {
        __nedd96152afc5514f8c2cca53();
    }

    public void Restart()
    {
        __nedd96152afc5514f8c2cca53();
    }

    public abstract void __nedd96152afc5514f8c2cca53();
}
