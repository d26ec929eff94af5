/*
 * Runs BrokerEngine in an endless console loop for testing and prints engine events to the
 * console. Each pass first handles a pending key: i initializes, q quits, p pauses and w wakes the
 * engine on its next cycle. It then runs Execute, logs any error, and sleeps 15 seconds in 100 ms
 * slices that end early when a key is pressed.
 */
using System;
using GARLAVEX.RetailFramework.Logging;

namespace GARLAVEX.StoreConnector
{
    class Program
    {
        /// <summary>
        /// Prints each engine event as type:time-message.
        /// </summary>
        private static void OnEventNotification(object sender, BrokerEventArgs args)
        {
            Console.WriteLine("{0}:{1}-{2}", args.EventType, args.EventTime, args.Message);
        }


        static void Main(string[] args)
        {
            int iterNum = 0;

            Console.WriteLine("ServiceBroker Tests:");

            BrokerEngine testEngine = new BrokerEngine();

            testEngine.EventNotification += OnEventNotification;

            while (true)
            {
                if (Console.KeyAvailable)
                {
                    // Passing true keeps the key from being echoed to the console.
                    ConsoleKeyInfo kwait = Console.ReadKey(true);

                    switch (kwait.KeyChar)
                    {
                        case 'i':
                            testEngine.Initialize();
                            break;

                        case 'q':
                            return;

                        case 'p':  // Pause
                            Console.WriteLine("Paused - press any key to continue");
                            do
                            {
                                System.Threading.Thread.Sleep(1000);
                            } while (!Console.KeyAvailable);
                            // Consumes the key that ended the pause so it is not read as a command
                            // on the next pass.
                            Console.ReadKey();
                            Console.WriteLine("Continuing...");
                            break;

                        case 'w':  // Wakeup briefly at next sleep-cycle
                            testEngine.WakeOnNextExecute = true;
                            break;

                        // For an unhandled key with another key already waiting, continue goes
                        // straight back to read it, without counting an iteration or running
                        // Execute.
                        default:
                            if (Console.KeyAvailable)
                            {
                                continue;
                            }
                            break;
                    }

                    // Counts only the passes where a key was read, so without key presses every
                    // run reports the same number.
                    iterNum += 1;
                }

                try
                {
                    Console.WriteLine("Starting Iteration #" + iterNum.ToString());
                    testEngine.Execute();
                    Console.WriteLine("  Test Successful");
                }
                catch (Exception ex)
                {
                    Console.WriteLine(" ");
                    Console.WriteLine("   ERROR on test iteration #" + iterNum.ToString());
                    Console.WriteLine("      e.Message = " + ex.Message);
                    Console.WriteLine(" ");
                    // The error is logged and the loop goes on; only 'q' ends the program.
                    GARLAVEX.RetailFramework.Logging.Logger.LogException(LogCategory.Business, ex, "BrokerEngine.Main");
                }
                finally
                {
                    // Once iterNum reaches 49999, the sleep is skipped and passes run back to
                    // back.
                    if (iterNum < 49999)
                    {
                        int sleepSeconds = testEngine.ControlThrottle;
                        // The throttle value is replaced by a fixed 15 seconds, so the loop below
                        // makes 15 × 10 = 150 sleeps of 100 ms.
                        sleepSeconds = 15;

                        Console.WriteLine("     Sleeping for " + sleepSeconds.ToString() + " seconds...  (Checkin Throttle:" + testEngine.CheckinThrottle.ToString() + ")");
                        // Sleep in smaller chunks, so we're more responsive/cnadid.
                        // Exit early if key is pressed (i.e. quitting)
                        int chuncksPerSecond = 10;
                        for (int i = 0; i < (sleepSeconds * chuncksPerSecond); i++)
                        {
                            if (Console.KeyAvailable)
                            {
                                // The key is left unread, so the next pass handles it as a
                                // command.
                                break;
                            }
                            System.Threading.Thread.Sleep(100);   // 100 ms = 1/10 of a second
                        }
                    }
                }
            }
        }
    }
}
