using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Singleton kept across scene loads that sends scores to the leaderboard service and fetches its
/// list. Any extra instance destroys its own GameObject.
/// </summary>
public class LeaderboardManager : MonoBehaviour
{
    public static LeaderboardManager Instance;

    [Serializable]
    public class LeaderboardEntry
    {
        public string name;
        public float time_seconds;
    }

    // JsonUtility can't read an array at the root, so the list is wrapped in an object.
    [Serializable]
    private class LeaderboardList
    {
        public List<LeaderboardEntry> entries;
    }

    [Tooltip("Indirizzo del servizio della classifica")]
    [SerializeField] private string serverUrl;

    /// <summary>Raised with the entries in the order the service sends them.</summary>
    public event Action<List<LeaderboardEntry>> OnDataReceived;

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else Destroy(gameObject);
    }

    public void SubmitScore(string playerName, float time)
    {
        StartCoroutine(PostScore(new LeaderboardEntry { name = playerName, time_seconds = time }));
    }

    public void FetchLeaderboard()
    {
        StartCoroutine(GetLeaderboard());
    }

    private IEnumerator PostScore(LeaderboardEntry entry)
    {
        using (UnityWebRequest request = UnityWebRequest.Post(serverUrl, JsonUtility.ToJson(entry), "application/json"))
        {
            yield return request.SendWebRequest();
            if (request.result != UnityWebRequest.Result.Success)
            {
                Debug.LogError("[LeaderboardManager] POST fallito: " + request.error);
            }
        }
    }

    private IEnumerator GetLeaderboard()
    {
        using (UnityWebRequest request = UnityWebRequest.Get(serverUrl))
        {
            yield return request.SendWebRequest();
            if (request.result != UnityWebRequest.Result.Success)
            {
                Debug.LogError("[LeaderboardManager] GET fallito: " + request.error);
                yield break;
            }
            LeaderboardList list = JsonUtility.FromJson<LeaderboardList>("{\"entries\":" + request.downloadHandler.text + "}");
            OnDataReceived?.Invoke(list.entries);
        }
    }
}
