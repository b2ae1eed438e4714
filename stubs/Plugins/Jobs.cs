// Stand-in for Unity's Unity.Jobs (engine; not rebuilt here): a job is scheduled and then completed
// through its handle. Here the job runs to its end inside Schedule (a worker that is free at once),
// so every handle is already complete when the caller gets it. As in Unity, a job whose buffers were
// allocated with Allocator.Temp cannot be scheduled.
using System;
using System.Reflection;
using Unity.Collections;

namespace Unity.Jobs
{
    public interface IJob
    {
        void Execute();
    }

    public struct JobHandle
    {
        /// <summary>
        /// Waits for the job. A scheduled job has already run and the default handle names no job,
        /// so there is never anything left to wait for.
        /// </summary>
        public void Complete()
        {
        }
    }

    public static class IJobExtensions
    {
        public static JobHandle Schedule<T>(this T jobData) where T : struct, IJob
        {
            foreach (FieldInfo field in typeof(T).GetFields())
            {
                if (field.GetValue(jobData) is INativeContainer buffer && buffer.Allocator == Allocator.Temp)
                {
                    throw new InvalidOperationException(typeof(T).Name + "." + field.Name + " was allocated with Temp memory, which a scheduled job cannot use; use TempJob instead.");
                }
            }
            jobData.Execute();
            return new JobHandle();
        }
    }
}
