/// <summary>Settings of TweenManager and TransPosAlongCurve sequences.</summary>
public enum _UpdateType { Update, FixedUpdate }

public enum _PlayType { Once, Loop, PingPong }

public enum _PlayDirection { Forward, Backward }

/// <summary>Active: the sequence plays as soon as the object starts; Passive waits to be played.</summary>
public enum _EventType { Active, Passive }

/// <summary>What a sequence does when it reaches its end.</summary>
public enum _EndEvent { DoNothing, SendMessage }

public enum _DebugType { DoNothing }

