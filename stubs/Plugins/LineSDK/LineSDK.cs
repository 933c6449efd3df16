// Stand-in for the LINE SDK (not its code): sign-in hands back the token from the host's settings
// (LineSDK.StandInToken); with none set, sign-in fails with an error result. As an SDK callback would,
// each result arrives on the frame thread at the next frame.
using System;
using UnityEngine;

namespace Line.LineSDK
{
    public sealed class Unit
    {
        internal static readonly Unit Value = new Unit();
        Unit() { }
    }

    public class Error
    {
        public string Message { get; }
        internal Error(string message) { Message = message; }
        public override string ToString() => "Error: " + Message;
    }

    public class Result<T>
    {
        readonly T _value;
        readonly Error _error;
        internal Result(T value, Error error) { _value = value; _error = error; }

        public void Match(Action<T> onSuccess, Action<Error> onError)
        {
            if (_error == null) onSuccess?.Invoke(_value);
            else onError?.Invoke(_error);
        }
        public override string ToString() => _error == null ? "Success: " + _value : _error.ToString();
    }

    public class AccessToken
    {
        public string Value { get; }
        internal AccessToken(string value) { Value = value; }
    }

    public class UserProfile { }

    public class LoginResult
    {
        public UserProfile UserProfile { get; } = new UserProfile();
    }

    public class LineSDK
    {
        /// <summary>The token a sign-in hands back; the host sets it from its settings. Null or empty: sign-in fails.</summary>
        public static string StandInToken;

        public static LineSDK Instance { get; } = new LineSDK();
        public AccessToken CurrentAccessToken { get; private set; }

        public void Login(string[] scopes, Action<Result<LoginResult>> action)
        {
            string token = StandInToken;
            EngineLoop.Post(() =>
            {
                if (string.IsNullOrEmpty(token))
                {
                    action?.Invoke(new Result<LoginResult>(null, new Error("no LINE token in the settings")));
                    return;
                }
                CurrentAccessToken = new AccessToken(token);
                action?.Invoke(new Result<LoginResult>(new LoginResult(), null));
            });
        }

        public void Logout(Action<Result<Unit>> action)
        {
            EngineLoop.Post(() =>
            {
                CurrentAccessToken = null;
                action?.Invoke(new Result<Unit>(Unit.Value, null));
            });
        }
    }
}
