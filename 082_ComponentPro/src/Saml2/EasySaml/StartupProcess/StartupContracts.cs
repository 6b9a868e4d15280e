using System;

namespace ComponentPro.Saml2.EasySaml.StartupProcess
{
    /// <summary>
    /// A step that runs when startup begins.
    /// </summary>
    internal interface IStartupInitializer
    {
        /// <summary>
        /// Runs at the start of startup, before any finalizer's Complete.
        /// </summary>
        void Initialize(IStartupContext context);
    }

    /// <summary>
    /// A step that runs when startup completes.
    /// </summary>
    internal interface IStartupFinalizer
    {
        /// <summary>
        /// Runs once startup has completed, after the initializers.
        /// </summary>
        void Complete(IStartupContext context);
    }

    /// <summary>
    /// A step that validates the startup context.
    /// </summary>
    internal interface IStartupValidator
    {
        /// <summary>
        /// The name argument identifies what is being validated; returns false when the context
        /// fails validation.
        /// </summary>
        bool Validate(IStartupContext context, string name);
    }

    /// <summary>
    /// A step that runs when shutdown begins.
    /// </summary>
    internal interface IShutdownInitializer
    {
        void Initialize(IShutdownContext context);
    }

    /// <summary>
    /// A step that runs when shutdown completes.
    /// </summary>
    internal interface IShutdownFinalizer
    {
        void Complete(IShutdownContext context);
    }

    /// <summary>
    /// Context passed to startup steps.
    /// </summary>
    internal interface IStartupContext
    {
        object GetService(Type serviceType);

        T GetService<T>();

        void SetState(object state);

        /// <summary>
        /// Receives the current state object and stores what the delegate returns.
        /// </summary>
        object UpdateState(Func<object, object> update);

        void OnMessage(Action<string> handler);

        void OnCompleted(Action handler);

        /// <summary>
        /// Returns an IStartupState, whereas SetState and UpdateState take and return plain
        /// objects.
        /// </summary>
        IStartupState GetState();

        string GetName();

        /// <summary>
        /// Stops the startup in progress.
        /// </summary>
        void Abort();
    }

    /// <summary>
    /// Context passed to shutdown steps.
    /// </summary>
    internal interface IShutdownContext
    {
        void LogInfo(string message);

        void LogWarning(string message);

        void OnBeforeShutdown(Action handler);

        void OnAfterShutdown(Action handler);

        void SetState(object state);

        /// <summary>
        /// Stops the shutdown in progress.
        /// </summary>
        void Cancel();

        void LogError(string message);

        void LogDebug(string message);
    }

    /// <summary>
    /// Stages of the startup process.
    /// </summary>
    internal enum StartupStage
    {
        /// <summary>
        /// None is the default value of an unset StartupStage.
        /// </summary>
        None = 0,
        Starting = 1,
        Started = 2,
        /// <summary>
        /// Stopped follows Started, so the values run in lifecycle order.
        /// </summary>
        Stopped = 3,
    }
}
