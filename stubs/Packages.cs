// Stand-in for Unity's scene manager, UI, events, web requests and JsonUtility, and for its
// packages TextMeshPro and Input System: only what the game calls.
using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex => Host.build.IndexOf(name);
        public bool isLoaded => Host.loaded.Contains(name);
        public GameObject[] GetRootGameObjects()
        {
            string scene = name;
            return Host.objects.Where(g => g.transform.parent == null && g.sceneName == scene).ToArray();
        }
    }

    public static class SceneManager
    {
        public static int sceneCountInBuildSettings => Host.build.Count;
        public static Scene GetActiveScene() => new Scene { name = Host.loaded[0] };
        public static Scene GetSceneByName(string name) => new Scene { name = name };
        /// <summary>Takes effect at the end of the frame.</summary>
        public static void LoadScene(string sceneName) => Host.pendingLoad = sceneName;
        public static void LoadScene(int sceneBuildIndex) => Host.pendingLoad = Host.build[sceneBuildIndex];
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        UnityAction calls;
        public void AddListener(UnityAction call) => calls += call;
        public void Invoke() => calls?.Invoke();
    }

    public class UnityEvent<T0>
    {
        UnityAction<T0> calls;
        public void AddListener(UnityAction<T0> call) => calls += call;
        public void Invoke(T0 arg0) => calls?.Invoke(arg0);
    }
}

namespace UnityEngine.UI
{
    public class Button : MonoBehaviour
    {
        public UnityEvent onClick = new UnityEvent();
    }
}

namespace UnityEngine.EventSystems
{
    /// <summary>Unused; it is here so that the namespace exists.</summary>
    public class EventSystem : MonoBehaviour { }
}

namespace UnityEngine.InputSystem
{
    public class Mouse
    {
        public static Mouse current { get; } = new Mouse();
        public readonly Controls.ButtonControl leftButton = new Controls.ButtonControl(), rightButton = new Controls.ButtonControl();
    }
}

namespace UnityEngine.InputSystem.Controls
{
    public class ButtonControl
    {
        public bool wasPressedThisFrame { get; internal set; }
    }
}

namespace TMPro
{
    using UnityEngine;

    public class TextMeshProUGUI : MonoBehaviour
    {
        public string text { get; set; } = "";
    }

    /// <summary>While focused and active, takes the frame's typed text; Return or Enter ends the edit.</summary>
    public class TMP_InputField : MonoBehaviour
    {
        bool focused;
        public string text { get; set; } = "";
        public UnityEvent<string> onEndEdit = new UnityEvent<string>();

        public void ActivateInputField() => focused = true;

        /// <summary>
        /// Focus never ends here, so after Return the field keeps taking typed text and each later
        /// Return calls onEndEdit again; TextMesh Pro deactivates a single-line field on Return and
        /// also calls onEndEdit when focus is lost.
        /// </summary>
        void Update()
        {
            if (!focused) return;
            text += Input.inputString;
            if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter)) onEndEdit.Invoke(text);
        }
    }
}

namespace UnityEngine.Networking
{
    /// <summary>Hands on to HttpClient. The coroutine that yields SendWebRequest resumes when it is done.</summary>
    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError }

        static readonly HttpClient client = new HttpClient();
        readonly HttpRequestMessage message;
        public Result result { get; private set; }
        public string error { get; private set; }
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();

        UnityWebRequest(HttpRequestMessage message) { this.message = message; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(new HttpRequestMessage(HttpMethod.Get, uri));

        public static UnityWebRequest Post(string uri, string postData, string contentType) =>
            new UnityWebRequest(new HttpRequestMessage(HttpMethod.Post, uri) { Content = new StringContent(postData, Encoding.UTF8, contentType) });

        public UnityWebRequestAsyncOperation SendWebRequest() => new UnityWebRequestAsyncOperation { task = Send() };

        async Task Send()
        {
            try
            {
                HttpResponseMessage response = await client.SendAsync(message);
                downloadHandler.text = await response.Content.ReadAsStringAsync();
                result = response.IsSuccessStatusCode ? Result.Success : Result.ProtocolError;
                if (!response.IsSuccessStatusCode) error = "HTTP/1.1 " + (int)response.StatusCode;
            }
            catch (HttpRequestException e)
            {
                result = Result.ConnectionError;
                error = e.Message;
            }
        }

        public void Dispose() => message.Dispose();
    }

    public class DownloadHandler
    {
        public string text { get; internal set; }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }
}

namespace UnityEngine
{
    /// <summary>Hands on to System.Text.Json, fields included.</summary>
    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
        /// <summary>
        /// System.Text.Json here also writes and reads public properties and skips private
        /// [SerializeField] fields; Unity's JsonUtility handles fields only, never properties.
        /// </summary>
        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
    }
}
