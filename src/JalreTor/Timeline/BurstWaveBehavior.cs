/*
 * Spreads a clip's bursts evenly over its duration and spawns each burst once as playback passes
 * its time. OnBehaviourPlay rebuilds the schedule, and ProcessFrame consumes it in time order.
 */
using System.Collections.Generic;
using UnityEngine.Playables;

namespace JalreTor.Timeline
{
    public class BurstWaveBehavior : WaveBehavior
    {
        public List<BurstData> burstData;
        public int BurstCount { get; set; }

        public override void OnBehaviourPlay(Playable playable, FrameData info)
        {
            burstData = new List<BurstData>();

            float duration = (float)playable.GetDuration();

            if (BurstCount > 0)
            {
                for (int i = 0; i < BurstCount; i++)
                {
                    // The bursts start at time 0 and are spaced duration/BurstCount apart. A
                    // 6-second clip with 3 bursts gives times 0, 2 and 4.
                    float time = duration / BurstCount * i;

                    burstData.Add(new BurstData()
                    {
                        time = time,
                        count = EnemiesCount
                    });
                }
            }
        }

        public override void ProcessFrame(Playable playable, FrameData info, object playerData)
        {
            float time = (float)playable.GetTime();

            for (int i = 0; i < burstData.Count; i++)
            {
                var data = burstData[i];
                // The list was built in ascending time order, so the first entry not yet reached
                // ends the scan. Each entry that fires is removed, so it spawns only once.
                if (data.time >= time) break;

                StageController.EnemiesSpawner.Spawn(EnemyType, WaveOverride, CircularSpawn, data.count);
                burstData.RemoveAt(i);

                i--;
            }
        }

        public struct BurstData
        {
            public float time;
            public int count;
        }
    }
}
