/*
 * Bridges the login calls to a Java object on Android and turns its asynchronous replies into
 * observables. Initialize builds a persistent GameObject holding the component, creates the Java
 * object with that object's name and the config values, and publishes the instance. Each
 * asynchronous call registers a Subject under a fresh id and passes that id as the first argument
 * to the Java method. The reply handlers later find the Subject by the id carried in the JSON,
 * complete or fail it, and drop it. The synchronous queries call the Java object directly and
 * return its answer.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace TORVATRA.Unity.OlgId
{
    using LitJson;
    using UniRx;

    internal class AndroidPlugin : MonoBehaviour, INativePlugin
    {
        static AndroidPlugin instance = null;

        private AndroidPlugin() { }

        AndroidJavaObject javaObject;

        /// <summary>
        /// Holds pending calls keyed by subject id. An entry is removed when a reply arrives or
        /// when the native call throws.
        /// </summary>
        Dictionary<string, object> subjects = new Dictionary<string, object>();

        /// <summary>
        /// Filled on the first GetOAuthConsumer call and reused afterwards.
        /// </summary>
        OAuthConsumerMessage oauthConsumerCache;

        public IObservable<ResultMessage> Login()
        {
            return CallNativeMethodAsObservable<ResultMessage>("login");
        }

        public IObservable<ResultMessage> Logout()
        {
            return CallNativeMethodAsObservable<ResultMessage>("logout");
        }

        public IObservable<ResultMessage> RegisterUser()
        {
            return CallNativeMethodAsObservable<ResultMessage>("registerUser");
        }

        public IObservable<ResultMessage> RegisterProfile()
        {
            return CallNativeMethodAsObservable<ResultMessage>("registerProfile");
        }

        public IObservable<ResultMessage> PublishInternalSession()
        {
            return CallNativeMethodAsObservable<ResultMessage>("publishInternalSession");
        }

        public IObservable<GetOlgIdResultMessage> GetOlgId(Dictionary<string, string> postData)
        {
            // A null postData passes null to the Java side instead of JSON.
            return CallNativeMethodAsObservable<GetOlgIdResultMessage>("getOlgId", postData != null ? JsonMapper.ToJson(postData) : null);
        }

        public IObservable<ResultMessage> UpdateAccessToken()
        {
            return CallNativeMethodAsObservable<ResultMessage>("updateAccessToken");
        }

        public IObservable<ResultMessage> ExpandAccessTokenExpirationDate()
        {
            return CallNativeMethodAsObservable<ResultMessage>("expandAccessTokenExpirationDate");
        }

        public bool IsLoggedIn()
        {
            return javaObject.Call<bool>("isLoggedIn");
        }

        public bool IsAccessTokenExpired()
        {
            return javaObject.Call<bool>("isAccessTokenExpired");
        }

        public bool IsAccessTokenUpdatable()
        {
            return javaObject.Call<bool>("isAccessTokenUpdatable");
        }

        public DateTime? GetAccessTokenExpirationDate()
        {
            var str = javaObject.Call<string>("getAccessTokenExpirationDate");
            // A null string means there is no expiration date. Any other string goes through
            // DateTime.Parse, which throws on text it cannot read.
            return str != null ? DateTime.Parse(str) : (DateTime?)null;
        }

        public string GetExploitId()
        {
            return javaObject.Call<string>("getExploitId");
        }

        public OAuthConsumerMessage GetOAuthConsumer()
        {
            if (oauthConsumerCache != null)
            {
                return oauthConsumerCache;
            }

            var json = javaObject.Call<string>("getOAuthConsumerAsJson");
            return oauthConsumerCache = JsonMapper.ToObject<OAuthConsumerMessage>(json);
        }

        IObservable<TResult> CallNativeMethodAsObservable<TResult>(string nativeMethodName, params object[] args)
            where TResult : ResultMessage
        {
            // Defer makes each subscription issue its own native call with its own subject.
            return Observable.Defer(() =>
            {
                var subject = new Subject<TResult>();

                Observable.Start(() =>
                {
                    // The N format gives 32 hex digits without hyphens.
                    var subjectId = Guid.NewGuid().ToString("N");
                    subjects.Add(subjectId, subject);

                    try
                    {
                        // The id is prepended, so a call with args (a) invokes the Java method as
                        // (id, a).
                        javaObject.Call(nativeMethodName,
                            new[] { subjectId }.Concat(args).ToArray()
                        );
                    }
                    catch (Exception ex)
                    {
                        // If the call throws, no reply will come, so the entry is removed and the
                        // error goes straight to the subject.
                        subjects.Remove(subjectId);
                        subject.OnError(ex);
                    }
                }, Scheduler.MainThread)
                .Subscribe();

                return subject.AsObservable();
            });
        }

        /// <summary>
        /// No shown code calls these handlers. Each receives a JSON reply and picks the message
        /// type to parse it as.
        /// </summary>
        void OnResult(string jsonFromAndroid)
        {
            OnNativeResult<ResultMessage>(jsonFromAndroid);
        }

        void OnGetOlgIdResult(string jsonFromAndroid)
        {
            OnNativeResult<GetOlgIdResultMessage>(jsonFromAndroid);
        }

        void OnNativeResult<TResult>(string jsonFromAndroid)
            where TResult : ResultMessage
        {
            var result = JsonMapper.ToObject<TResult>(jsonFromAndroid);

            // Replies with an unknown id, such as one already removed, are ignored.
            if (!subjects.ContainsKey(result.subjectId))
            {
                return;
            }

            var subject = subjects[result.subjectId] as Subject<TResult>;
            subjects.Remove(result.subjectId);

            // Success emits one value and then completes. Any other outcome errors with the
            // exception that ExceptionFactory maps from the message.
            if (result.resultKind == ResultKind.Succeeded)
            {
                subject.OnNext(result);
                subject.OnCompleted();
            }
            else
            {
                subject.OnError(ExceptionFactory.Create(result));
            }
        }

        internal static AndroidPlugin Instance
        {
            get
            {
                // Throws when Initialize has not run or the object has been destroyed.
                if (instance == null || instance.gameObject == null)
                {
                    throw new InvalidOperationException(typeof(AndroidPlugin).FullName + " has been destroyed or not initialized");
                }

                return instance;
            }
        }

        internal static void Initialize(Config config)
        {
            var gameObject = new GameObject(typeof(AndroidPlugin).FullName);
            // Keeps the object, and with it the reply handlers, alive across scene loads.
            GameObject.DontDestroyOnLoad(gameObject);

            var component = gameObject.AddComponent<AndroidPlugin>();
            component.javaObject = new AndroidJavaObject("com.torvatra.unity.olgid.AndroidPlugin",
                gameObject.name,
                config.AppId,
                config.ConsumerKey,
                config.ConsumerSecret,
                config.ClientId,
                config.ClientSecret,
                config.OAuthSignaturePublicKey,
                config.RedirectUrl,
                config.ValidationCallbackUrl,
                config.Environment,
                config.IsSandbox ? "sandbox" : "release");

            instance = component;
        }
    }
}
