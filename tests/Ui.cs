/*
 * Test helpers that run all Windows Forms code on a single background STA thread and reach into
 * the window through reflection. Run puts an action and a TaskCompletionSource on a blocking
 * queue, waits up to three minutes, and rethrows any failure with its original stack. After each
 * action the thread disposes every open form, so each Run starts with none. PumpUntil, Settle,
 * ShowMain, When and Click pump messages on the calling thread, so they work only when called from
 * inside a Run body. Get and Call walk the type hierarchy to read non-public fields and properties
 * and to invoke methods. Fresh clears the registry key and per-user files between tests.
 */
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using FreeVideoToApp;
using Microsoft.Win32;

namespace FreeVideoToApp.Tests
{
    /// <summary>Runs the window on a thread of its own and reaches into it the way the designer wired it.</summary>
    internal static class Ui
    {
        /// <summary>
        /// Includes private and static members, because the designer's fields and the launcher's
        /// methods are not public.
        /// </summary>
        const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        /// <summary>
        /// Both folders end in a separator so file names can be appended directly.
        /// </summary>
        public static readonly string AppDir = Path.GetDirectoryName(typeof(Main).Assembly.Location) + Path.DirectorySeparatorChar;
        public static readonly string RoamingDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "FreeVideoToApp") + Path.DirectorySeparatorChar;

        /// <summary>Forgets what earlier runs stored: the registry key and the per-user folder.</summary>
        public static void Fresh()
        {
            // Passing false means no exception is thrown when the key does not exist yet.
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\FreeVideoToApp", false);
            if (Directory.Exists(RoamingDir))
                Directory.Delete(RoamingDir, true);
            // The first GetDirectoryName only strips the trailing separator; the second yields the
            // ApplicationData folder, where files set aside as FreeVideoToApp* are kept.
            string userDir = Path.GetDirectoryName(Path.GetDirectoryName(RoamingDir));
            foreach (string file in Directory.Exists(userDir) ? Directory.GetFiles(userDir, "FreeVideoToApp*") : new string[0])
                File.Delete(file);
        }

        /// <summary>
        /// Each item pairs the action to run with the source that signals its completion or failure
        /// back to Run.
        /// </summary>
        static readonly BlockingCollection<Tuple<Action, TaskCompletionSource<bool>>> work = new BlockingCollection<Tuple<Action, TaskCompletionSource<bool>>>();

        /// <summary>One window thread for the whole run: Mono posts every synchronization context's work to the first one.</summary>
        static readonly Thread thread = StartThread();

        static Thread StartThread()
        {
            var windowThread = new Thread(() =>
            {
                // Work that the window code posts to its synchronization context comes back to
                // this thread.
                SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                // GetConsumingEnumerable blocks until the next item arrives and is never
                // completed, so the thread lives for the whole test run; IsBackground lets the
                // process exit anyway.
                foreach (Tuple<Action, TaskCompletionSource<bool>> item in work.GetConsumingEnumerable())
                {
                    try
                    {
                        item.Item1();
                        item.Item2.SetResult(true);
                    }
                    catch (Exception ex)
                    {
                        item.Item2.SetException(ex);
                    }
                    finally
                    {
                        // The form list is copied with ToArray first, because disposing a form
                        // removes it from Application.OpenForms while it is being enumerated.
                        foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
                            form.Dispose();
                    }
                }
            });
            // Windows Forms requires a single-threaded apartment for its controls and dialogs.
            windowThread.SetApartmentState(ApartmentState.STA);
            windowThread.IsBackground = true;
            windowThread.Start();
            return windowThread;
        }

        public static void Run(Action body)
        {
            var done = new TaskCompletionSource<bool>();
            work.Add(Tuple.Create(body, done));
            // The task's wait handle is used so the caller blocks without pumping messages of its
            // own.
            if (!((IAsyncResult)done.Task).AsyncWaitHandle.WaitOne(TimeSpan.FromMinutes(3)) || thread == null)
                throw new TimeoutException("The window thread did not end");
            if (done.Task.Exception != null)
                ExceptionDispatchInfo.Capture(done.Task.Exception.InnerException).Throw();
        }

        public static void PumpUntil(Func<bool> done, int timeoutMs = 30000)
        {
            var watch = Stopwatch.StartNew();
            // The condition is checked before each pump, so an already true condition returns at
            // once; with the 30000 ms default a failing wait throws after about 30 seconds.
            while (!done())
            {
                if (watch.ElapsedMilliseconds > timeoutMs)
                    throw new TimeoutException("Condition not met in time");
                // DoEvents is what runs timer ticks and paints here, since this thread has no
                // Application.Run loop.
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        /// <summary>Lets the window's timers run, as the user's next click would.</summary>
        public static void Settle(int ms = 300)
        {
            var watch = Stopwatch.StartNew();
            PumpUntil(() => watch.ElapsedMilliseconds > ms);
        }

        public static Main ShowMain()
        {
            var main = new Main();
            main.Show();
            // Show does not wait for the window to become visible, so the loop pumps until it
            // does.
            PumpUntil(() => main.Visible);
            Settle();
            return main;
        }

        /// <summary>Answers the next shown window that the predicate accepts, from a timer of this thread.</summary>
        public static void When(Func<Form, bool> accept, Action<Form> answer)
        {
            // The timer ticks only while this thread pumps messages, through PumpUntil or a modal
            // loop the window code opens.
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                // Only visible forms count, and the first match in open order is taken.
                Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && accept(f));
                if (form == null)
                    return;
                // The timer is disposed before the answer, so a tick during the answer's own
                // message pumping cannot answer a second time.
                timer.Dispose();
                answer(form);
            };
            timer.Start();
        }

        public static T Get<T>(object target, string name)
        {
            // The walk goes up through base types because a private member declared on a base
            // class is not found through the derived type; fields are tried before properties at
            // each level.
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, All);
                if (field != null)
                    return (T)field.GetValue(target);
                PropertyInfo property = type.GetProperty(name, All);
                if (property != null)
                    return (T)property.GetValue(target);
            }
            throw new MissingMemberException(target.GetType().Name, name);
        }

        public static object Call(object target, string name, params object[] args)
        {
            // A Type target means a static method: the lookup starts at that type and Invoke gets
            // no instance.
            for (Type type = target as Type ?? target.GetType(); type != null; type = type.BaseType)
            {
                // Overloads are told apart only by parameter count; the first match found is used.
                MethodInfo method = type.GetMethods(All).FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args.Length);
                if (method != null)
                {
                    try
                    {
                        return method.Invoke(target is Type ? null : target, args);
                    }
                    catch (TargetInvocationException ex)
                    {
                        // The reflection wrapper is removed so the test sees the exception the
                        // method itself threw.
                        ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                    }
                }
            }
            throw new MissingMethodException(target.GetType().Name, name);
        }

        /// <summary>Clicks the designer's control held in the named field of the window.</summary>
        public static void Click(Main main, string field)
        {
            // The named field must hold a Button or a ToolStripItem; anything else fails the cast.
            object control = Get<object>(main, field);
            if (control is Button)
                ((Button)control).PerformClick();
            else
                ((ToolStripItem)control).PerformClick();
            // The pause after the click lets timers and posted work that the click started run
            // before the test checks the result.
            Settle();
        }
    }
}
