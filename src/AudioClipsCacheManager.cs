/*
 * Loads a track's intro and loop audio clips from files next to the plugin assembly, sharing
 * results through a filename-keyed cache and a table of in-flight requests. LoadAudioTrack starts
 * a coroutine on the global behaviour. For each clip, LoadAudioClip hands back a cached clip,
 * joins a request already in flight, or sends a new one. Once the coroutine's own requests finish,
 * successful clips are cached and passed to every waiting setter, failures are logged, and the
 * entries are disposed and removed. Clear destroys cached clips, nulls them on tracks and aborts
 * pending requests.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Networking;

namespace MuzikaGromche;

// singleton manager for cache AudioClips
internal static class AudioClipsCacheManager
{
    /// <summary>
    /// True only while no request is registered; cached clips play no part.
    /// </summary>
    public static bool AllDone => Requests.Count == 0;

    public static void LoadAudioTrack(IAudioTrack track)
    {
        var coroutine = LoadAudioTrackCoroutine(track);
        GlobalBehaviour.Instance.StartCoroutine(coroutine);
    }

    private static readonly Dictionary<string, AudioClip> Cache = new Dictionary<string, AudioClip>();
    /// <summary>
    /// One entry per file name being loaded; setters gathers the callbacks of every track asking
    /// for that file while it is in flight, so a single request serves them all.
    /// </summary>
    private static readonly Dictionary<string, (UnityWebRequest request, List<Action<AudioClip>> setters)> Requests = new Dictionary<string, (UnityWebRequest, List<Action<AudioClip>>)>();

    /// <summary>
    /// File names are resolved relative to this directory.
    /// </summary>
    private static readonly string dir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

    private static IEnumerator LoadAudioTrackCoroutine(IAudioTrack track)
    {
        // list of requests to await before checking validity
        var requests = new List<UnityWebRequest>();
        // At most two entries (intro and loop); clips found in the cache or already in flight
        // elsewhere are not added, so the list may be empty and the wait below passes at once.
        requests.Capacity = 2;

        LoadAudioClip(requests, track.AudioType, track.FileNameIntro, clip => track.LoadedIntro = clip);
        LoadAudioClip(requests, track.AudioType, track.FileNameLoop, clip => track.LoadedLoop = clip);

        // Only requests sent by this coroutine are awaited; setters joined onto another
        // coroutine's request are served by that coroutine.
        yield return new WaitUntil(() => requests.All(request => request.isDone));

        // each successful request sets its clip, even where another request has failed
        foreach (var request in requests.Where(request => request.result == UnityWebRequest.Result.Success))
        {
            // iterate over all pending requests
            foreach (var (fileName, (r, setters)) in Requests)
            {
                // The local list holds no file names, so each request is matched back to its entry
                // by reference.
                if (request != r)
                {
                    continue;
                }

                Plugin.Log.LogDebug("Audio clip loaded successfully: " + fileName);
                var clip = DownloadHandlerAudioClip.GetContent(request);
                Cache[fileName] = clip;
                foreach (var setter in setters)
                {
                    setter(clip);
                }
            }
        }
        // Every failed request is reported in a single error line, its URLs joined by commas.
        var urls = requests
            .Where(request => request.result != UnityWebRequest.Result.Success)
            .Select(request => request.GetUrl()).ToArray();
        if (urls.Length > 0)
        {
            Plugin.Log.LogError("Could not load audio file " + String.Join(", ", urls));
        }

        // release request handles; clear remote requests
        foreach (var request in requests)
        {
            // Entries leave Requests only here, after the setters have run, so later calls for the
            // same file hit the cache instead. If Clear ran during the wait, the entries are
            // already gone and nothing is removed.
            var keys = Requests
                .Where(kv => kv.Value.request == request)
                .Select(kv => kv.Key)
                .ToArray();
            foreach (var key in keys)
            {
                Requests[key].request?.Dispose();
                Requests.Remove(key);
            }
        }
    }

    static void LoadAudioClip(List<UnityWebRequest> requests, AudioType audioType, string fileName, Action<AudioClip> setter)
    {
        // Order matters: the cache is checked first, then in-flight requests, and only then is a
        // new request sent.
        if (Cache.TryGetValue(fileName, out var clip))
        {
            Plugin.Log.LogDebug("Found cached audio clip: " + fileName);
            setter(clip);
            return;
        }

        // if other track is already loading the same audio track, just order them to set the result once the request is finished
        if (Requests.TryGetValue(fileName, out var tuple))
        {
            Plugin.Log.LogDebug("Found existing in-flight request for audio clip: " + fileName);
            tuple.setters.Add(setter);
            return;
        }

        Plugin.Log.LogDebug("Sending request to load audio clip: " + fileName);
        var uri = $"file://{dir}/{fileName}";
        var request = UnityWebRequestMultimedia.GetAudioClip(uri, audioType);
        request.SendWebRequest();
        // Registered as soon as it is sent, so another track asking for the same file before it
        // finishes adds its setter here.
        Requests[fileName] = (request, new List<Action<AudioClip>>(1) { setter });
        requests.Add(request);
    }

    public static void Clear()
    {
        Plugin.Log.LogDebug(
            $"Clearing {Cache.Count} cached audio clips and {Requests.Count} pending requests");

        // clear cached audio clips

        if (Cache.Count > 0)
        {
            // may cause partial loop playback, notify currently playing tracks
            var loadedTracks = Plugin.Tracks
                .SelectMany(t => t.GetTracks())
                .ToArray();

            // Each track whose intro or loop names a cached file gets that field nulled, so no
            // track keeps a reference to a clip destroyed just below.
            foreach (var (fileName, audioClip) in Cache)
            {
                foreach (var track in loadedTracks)
                {
                    if (track.FileNameIntro == fileName)
                    {
                        track.LoadedIntro = null;
                    }

                    if (track.FileNameLoop == fileName)
                    {
                        track.LoadedLoop = null;
                    }
                }

                // Unity's null check also skips clips that were already destroyed.
                if (audioClip != null)
                {
                    UnityEngine.Object.Destroy(audioClip);
                }
            }

            Cache.Clear();
        }

        // cancel all requests

        foreach (var (fileName, (request, setters)) in Requests)
        {
            // cancel ongoing tasks
            request?.Abort();
            // Clearing the table afterwards means coroutines still waiting on these requests find
            // no entries to dispose or remove.
            request?.Dispose();
        }

        Requests.Clear();
    }

}
