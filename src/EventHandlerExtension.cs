using System;

/// <summary>
/// Extension of C#'s EventHandler<T> that ensures the event is called only if it has a valid delegate assigned.
/// </summary>
public static class EventHandlerExtension
{
	/// <summary>
	/// Raises the event. Call this instead of calling <paramref name="Handler"/>() directly, to ensure the event has a valid
	/// delegate.
	/// </summary>
	/// <param name="Handler">The EventHandler that is being raised.</param>
	/// <param name="Sender">The 'sender' argument to be passed to <paramref name="Handler"/></param>
	/// <param name="Args">The 'Args' argument to be passed to <paramref name="Handler"/></param>
	/// <typeparam name="T">The type of the Args argument, to be specified in the <paramref name="Handler"/> generic argument.</typeparam>
	public static void Raise<T>(this EventHandler<T> Handler, object Sender, T Args) where T : EventArgs
	{
		// An extension call on a null delegate is legal, so this check is what makes "no
		// subscribers" a silent no-op. Handler holds the delegate as passed in, so an unsubscribe
		// elsewhere can't null it between check and call.
		if (Handler != null)
			Handler(Sender, Args);
	}
	
	/// <summary>
	/// Raises the event. Call this instead of calling <paramref name="Handler"/>() directly, to ensure the event has a valid
	/// delegate.
	/// </summary>
	/// <param name="Handler">The Action that is being raised.</param>
	public static void Raise(this Action Handler)
	{
		// With no listeners, nothing runs and nothing throws.
		if (Handler != null)
			Handler();
	}
	
	/// <summary>
	/// Raises the event. Call this instead of calling <paramref name="Handler"/>() directly, to ensure the event has a valid
	/// delegate.
	/// </summary>
	/// <param name="Handler">The Action that is being raised.</param>
	/// <param name="Arg">The Argument to be passed to <paramref name="Handler"/></param>
	/// <typeparam name="T">The type of the Action argument, to be specified in the <paramref name="Handler"/> generic argument.</typeparam>
	public static void Raise<T>(this Action<T> Handler, T Arg)
	{
		// Subscribers run in subscription order; an exception from one skips the rest and reaches
		// the caller.
		if (Handler != null)
			Handler(Arg);
	}
	
	/// <summary>
	/// Raises the event. Call this instead of calling <paramref name="Handler"/>() directly, to ensure the event has a valid
	/// delegate.
	/// </summary>
	/// <param name="Handler">The Action that is being raised.</param>
	/// <param name="Arg1">The first Argument to be passed to <paramref name="Handler"/></param>
	/// <param name="Arg2">The second Argument to be passed to <paramref name="Handler"/></param>
	/// <typeparam name="T1">The type of the first Action argument, to be specified in the <paramref name="Handler"/> generic argument.</typeparam>
	/// <typeparam name="T2">The type of the second Action argument, to be specified in the <paramref name="Handler"/> generic argument.</typeparam>
	public static void Raise<T1,T2>(this Action<T1,T2> Handler, T1 Arg1, T2 Arg2)
	{
		// Both arguments go unchanged to every subscriber.
		if (Handler != null)
			Handler(Arg1, Arg2);
	}
}
