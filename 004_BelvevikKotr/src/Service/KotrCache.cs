/*
 * Loads objects saved under a CachedRequests folder in the persistent data path into memory. The
 * constructor builds the folder path, creates the directory and the dictionary, and starts a
 * coroutine that deserializes each file, keyed by its full path. Each setup step has its own
 * try/catch that only logs, so a failing step does not stop the later ones.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using UnityEngine;
using Belvevik.Kotr.Context;
using Belvevik.Server.Core.Utils;
using Belvevik.Server.Core;
using Belvevik.Server.Network;
using Belvevik.Server.Api;

namespace Belvevik.Kotr.Service
{
    public class KotrCache : IKotrCache
    {
        string _persistentDataPath;
        Dictionary<string, object> cachedValues;

        public KotrCache(string persistentDataPath)
        {
            try
            {
                _persistentDataPath = Path.Combine(persistentDataPath, "CachedRequests/");
            }
            catch (Exception e){
                UnityEngine.Debug.LogError("Exception Path.Combine " + e.ToString());
            }

            try
            {
                Directory.CreateDirectory(_persistentDataPath);
            }
            catch (Exception e){
                UnityEngine.Debug.LogError("Exception CreateDirectory " + e.ToString());
            }

            try
            {
                cachedValues = new Dictionary<string, object>();
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError("Exception new Dict " + e.ToString());
            }

            try
            {
                KotrContext.Instance.CoroutineStarter.StartCoroutine(
                    prefetchResponsesCoroutine()
                );
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError("Exception startcourtine " + e.ToString());
            }
        }

        IEnumerator prefetchResponsesCoroutine()
        {
            // The coroutine yields after each file, so files load one per frame.
            var files = Directory.GetFiles(_persistentDataPath);
            foreach (var filePath in files)
            {
                IFormatter formatter = new BinaryFormatter();
                Stream stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
                try
                {
                    cachedValues.Add(filePath, formatter.Deserialize(stream));
                    LogUtils.LogInfo("[KotrCache] Deserialized file: " + filePath);
                }
                catch (SerializationException e)
                {
                    // Only SerializationException is caught. An unreadable file is logged and
                    // deleted, so later loads no longer see it.
                    LogUtils.LogError("[KotrCache] Failed Deserializing file " + e.Message);
                    DeleteFile(filePath);
                }
                finally
                {
                    // The stream is closed whether or not deserialization succeeded.
                    stream.Close();
                }

                yield return null;
            }
        }

        /// <summary>
        /// A path that does not exist is ignored.
        /// </summary>
        public static void DeleteFile(string path)
        {
            if (File.Exists(path))
            {
                File.Delete(path);
            }

            return;
        }

    }
}
