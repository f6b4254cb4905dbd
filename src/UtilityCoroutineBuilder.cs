/*
 * Builds and runs a coroutine on a host MonoBehaviour that ticks once per frame and passes a
 * progress value to callbacks. A factory picks the mode: Duration maps elapsed time to 0–1,
 * Infinite passes raw elapsed time, and Frames counts ticks. The Add and Set methods configure a
 * builder fluently. RunActual then starts the enumerator for that mode, which on each tick runs
 * ongoing actions, tests cancel conditions and then tests completion. The ContinueWith methods
 * chain builders: each new one links back through runBeforeThis and is started from the previous
 * builder's onComplete, so Run starts from the first builder of the chain.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UtilityCoroutineBuilder
{
    private static float GameTime()
    {
        return Time.time;
    }

    private static float RealTime()
    {
        return Time.unscaledTime;
    }

    /// <summary>
    /// Game time is the default, so Time.timeScale affects Duration and Infinite runs. Frames mode
    /// does not read the time source at all.
    /// </summary>
    private Func<float> timeSource = GameTime;

    /// <summary>
    /// These lists stay null until the first matching Add, which is why the enumerators use null
    /// checks.
    /// </summary>
    private List<Action<float>> ongoing, onComplete, onCancel;
    private List<Func<float, bool>> endConditions, cancelConditions;

    /// <summary>
    /// Only one modifier is held. In RunActual it becomes the identity when unset.
    /// </summary>
    private Func<float, float> lerpModifier;

    private UtilityCoroutineBuilder runBeforeThis;

    public UtilityCoroutineBuilder AddOngoing(params Action<float>[] actions)
    {
        return AddOngoing((IEnumerable<Action<float>>)actions);
    }

    public UtilityCoroutineBuilder AddOngoing(IEnumerable<Action<float>> actions)
    {
        (ongoing ?? (ongoing = new List<Action<float>>())).AddRange(actions.Where(x => x != null));
        return this;
    }

    public UtilityCoroutineBuilder AddOnComplete(params Action<float>[] actions)
    {
        return AddOnComplete((IEnumerable<Action<float>>)actions);
    }

    public UtilityCoroutineBuilder AddOnComplete(IEnumerable<Action<float>> actions)
    {
        (onComplete ?? (onComplete = new List<Action<float>>())).AddRange(actions.Where(x => x != null));
        return this;
    }

    public UtilityCoroutineBuilder AddOnCancel(params Action<float>[] actions)
    {
        return AddOnCancel((IEnumerable<Action<float>>)actions);
    }

    public UtilityCoroutineBuilder AddOnCancel(IEnumerable<Action<float>> actions)
    {
        (onCancel ?? (onCancel = new List<Action<float>>())).AddRange(actions.Where(x => x != null));
        return this;
    }

    public UtilityCoroutineBuilder AddCompleteConditions(params Func<float, bool>[] conditions)
    {
        return AddCompleteConditions((IEnumerable<Func<float, bool>>)conditions);
    }

    public UtilityCoroutineBuilder AddCompleteConditions(IEnumerable<Func<float, bool>> conditions)
    {
        (endConditions ?? (endConditions = new List<Func<float, bool>>())).AddRange(conditions.Where(x => x != null));
        return this;
    }

    public UtilityCoroutineBuilder AddCancelConditions(params Func<float, bool>[] conditions)
    {
        return AddCancelConditions((IEnumerable<Func<float, bool>>)conditions);
    }

    public UtilityCoroutineBuilder AddCancelConditions(IEnumerable<Func<float, bool>> conditions)
    {
        (cancelConditions ?? (cancelConditions = new List<Func<float, bool>>())).AddRange(conditions.Where(x => x != null));
        return this;
    }

    /// <summary>
    /// This sets the source for this builder only. A ContinueWith call copies whatever source is
    /// set at that moment, so set it before continuing if it should carry over.
    /// </summary>
    public UtilityCoroutineBuilder SetTimeSource(Func<float> source)
    {
        timeSource = source;
        return this;
    }

    public UtilityCoroutineBuilder SetRealTime()
    {
        timeSource = RealTime;
        return this;
    }

    public UtilityCoroutineBuilder SetGameTime()
    {
        timeSource = GameTime;
        return this;
    }

    public UtilityCoroutineBuilder AddLerpModifier(Func<float, float> modifier)
    {
        // Each call replaces the previous modifier rather than combining with it.
        lerpModifier = modifier;
        return this;
    }

    private readonly float duration;
    private readonly MonoBehaviour host;
    private readonly int frames;
    private readonly TimeType timeType;

    private UtilityCoroutineBuilder(MonoBehaviour host, float duration)
    {
        this.duration = duration;
        this.host = host;
        this.timeType = TimeType.Duration;
    }

    private UtilityCoroutineBuilder(MonoBehaviour host)
    {
        this.host = host;
        this.timeType = TimeType.Infinite;
    }

    private UtilityCoroutineBuilder(MonoBehaviour host, int frames)
    {
        this.host = host;
        this.frames = frames;
        this.timeType = TimeType.Frames;
    }

    public static UtilityCoroutineBuilder Duration(MonoBehaviour host, float duration)
    {
        return new UtilityCoroutineBuilder(host, duration);
    }

    public static UtilityCoroutineBuilder Infinite(MonoBehaviour host)
    {
        return new UtilityCoroutineBuilder(host);
    }

    /// <summary>
    /// With the default of 0 frames, the run completes on its first tick.
    /// </summary>
    public static UtilityCoroutineBuilder Frames(MonoBehaviour host, int frames = 0)
    {
        return new UtilityCoroutineBuilder(host, frames);
    }

    public UtilityCoroutineBuilder ContinueWithDuration(float dur)
    {
        // The returned builder becomes the one you configure next. This builder starts it from its
        // onComplete, after any completion actions added earlier.
        var next = new UtilityCoroutineBuilder(host, dur) { runBeforeThis = this };
        next.SetTimeSource(timeSource);
        AddOnComplete(f =>
        {
            next.RunActual();
        });
        return next;
    }

    public UtilityCoroutineBuilder ContinueWithInfinite()
    {
        var next = new UtilityCoroutineBuilder(host) { runBeforeThis = this };
        next.SetTimeSource(timeSource);

        AddOnComplete(f =>
        {
            next.RunActual();
        });

        return next;
    }

    public UtilityCoroutineBuilder ContinueWithFrames(int frames = 0)
    {
        var next = new UtilityCoroutineBuilder(host, frames) { runBeforeThis = this };
        next.SetTimeSource(timeSource);

        AddOnComplete(f =>
        {
            next.RunActual();
        });
        return next;
    }

    public UtilityCoroutineBuilder RepeatThis(int times)
    {
        // The count is captured and decremented across runs and never reset. With times 2 the step
        // runs three times in total, and a later Run gets no repeats.
        return AddOnComplete(f =>
        {
            if (times-- > 0)
            {
                RunActual();
            }
        });
    }

    public UtilityCoroutineBuilder RepeatWhole(int times)
    {
        return AddOnComplete(f =>
        {
            if (times-- > 0)
            {
                // Run goes back to the start of the chain, so the whole sequence repeats, not just
                // this step.
                Run();
            }
        });
    }

    public UtilityCoroutineBuilder LoopWhole()
    {
        // This loops forever unless a cancel condition fires or the coroutine is stopped.
        return AddOnComplete(f => Run());
    }

    public UtilityCoroutineBuilder LoopThis()
    {
        return AddOnComplete(f => RunActual());
    }

    private Coroutine RunActual()
    {
        if (lerpModifier == null)
        {
            lerpModifier = f => f;
        }

        IEnumerator stepSource;
        switch (timeType)
        {
            case TimeType.Duration:
                // The start time is read now, but the enumerator's first yield means callbacks
                // first fire on the next frame.
                stepSource = DurationIEnumerator(timeSource.Invoke(), duration);
                break;
            case TimeType.Infinite:
                stepSource = InfiniteIEnumerator(timeSource.Invoke());
                break;
            case TimeType.Frames:
                stepSource = FrameIEnumerator(frames);
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        return host.StartCoroutine(stepSource);
    }

    public Coroutine Run()
    {
        if (runBeforeThis == null)
        {
            return RunActual();
        }

        // Only the Coroutine of the first builder is returned. Later steps start their own
        // coroutines.
        return runBeforeThis.Run();
    }

    private IEnumerator DurationIEnumerator(float start, float dur)
    {
        yield return null;
        while (true)
        {
            // Elapsed time is divided by the duration and clamped, so a duration of 2 with 0.5
            // elapsed gives 0.25.
            var currentProgress = Mathf.Clamp01((timeSource.Invoke() - start) / dur);
            var modifiedProgress = lerpModifier(currentProgress);
            ongoing?.ForEach(x => x(modifiedProgress));

            // Cancel is checked after ongoing has already run for this tick, and it wins over
            // completion on the same tick.
            if (cancelConditions != null && cancelConditions.Any(x => x(modifiedProgress)))
            {
                onCancel?.ForEach(x => x(modifiedProgress));
                yield break;
            }

            // Completion tests the unmodified progress, so a modifier that never reaches 1 still
            // lets the run end. Conditions see the modified value.
            if (currentProgress >= 1 || (endConditions != null && endConditions.Any(x => x(modifiedProgress))))
            {
                onComplete?.ForEach(x => x(modifiedProgress));
                yield break;
            }

            yield return null;
        }
    }

    private IEnumerator InfiniteIEnumerator(float start)
    {
        yield return null;
        while (true)
        {
            // Raw elapsed seconds, not normalised, are still passed through the modifier.
            var currentTime = (timeSource.Invoke() - start);
            var modifiedTime = lerpModifier(currentTime);
            ongoing?.ForEach(x => x(modifiedTime));

            if (cancelConditions != null && cancelConditions.Any(x => x(modifiedTime)))
            {
                onCancel?.ForEach(x => x(modifiedTime));
                yield break;
            }

            // Without an end or cancel condition this loop never stops.
            if (endConditions != null && endConditions.Any(x => x(modifiedTime)))
            {
                onComplete?.ForEach(x => x(modifiedTime));
                yield break;
            }

            yield return null;
        }
    }

    private IEnumerator FrameIEnumerator(int frames)
    {
        yield return null;
        int frameCounter = 0;
        while (true)
        {
            // The counter is read before it increments. With frames 4 it reports 0, 0.25, 0.5,
            // 0.75 and completes on the fourth tick, never reaching 1. With frames 0 it reports 0.
            float currentProgress = frameCounter++ / (float)Mathf.Max(frames, 1);
            float modifiedProgress = lerpModifier(currentProgress);
            ongoing?.ForEach(x => x(modifiedProgress));

            if (cancelConditions != null && cancelConditions.Any(x => x(modifiedProgress)))
            {
                onCancel?.ForEach(x => x(modifiedProgress));
                yield break;
            }

            // Completion comes after the given number of ticks, so frames 0 and 1 both finish on
            // the first tick.
            if (frameCounter >= frames || (endConditions != null && endConditions.Any(x => x(modifiedProgress))))
            {
                onComplete?.ForEach(x => x(modifiedProgress));
                yield break;
            }

            yield return null;
        }
    }

    /// <summary>
    /// RunActual uses this value to pick the enumerator.
    /// </summary>
    public enum TimeType
    {
        Duration,
        Infinite,
        Frames
    }
}
