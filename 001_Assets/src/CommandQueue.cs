/*
 * Runs commands one at a time in the order added. Plain commands leave the queue before they
 * execute and run synchronously; continuous commands stay at the head until their OnCompleted or
 * OnFailed callback removes them, so nothing behind them starts earlier. Failed commands are kept
 * in failedCommands.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Common.Controller.Commands;
using Drarorel.ClientSDK.Core;
using UnityEngine;

public class CommandQueue
{
    readonly LinkedList<AbstractCommand> cmdList = new LinkedList<AbstractCommand>();

    readonly List<AbstractCommand> failedCommands = new List<AbstractCommand>();

    public void Add(AbstractCommand com)
    {
        // Only an empty queue starts running; otherwise the command waits for earlier ones to
        // finish.
        var needToRun = cmdList.Count == 0;

        cmdList.AddLast(com);

        if (needToRun)
        {
            this.runCommand();
        }
    }

    public bool IsEmpty { get { return this.cmdList.Count == 0; } }

    public void SwapLastCmd(AbstractCommand cmd)
    {
        if (IsEmpty)
        {
            Add(cmd);
        }
        else
        {
            // Replaces the last queued command without starting anything.
            this.cmdList.RemoveLast();
            this.cmdList.AddLast(cmd);
        }
    }

    public LinkedList<AbstractCommand> CmdList
    {
        get { return cmdList; }
    }

    private void runCommand()
    {
        var command = cmdList.First.Value;

        if (command is AbstractContinuousCmd)
        {
            var cmd = command as AbstractContinuousCmd;

            // Handlers are attached before TryToExecute because a failed room check calls OnFailed
            // from inside it.
            cmd.OnCompleted += HandleAsyncCmdCompleted;
            cmd.OnFailed += HandleAsyncCmdFailed;

            cmd.TryToExecute();
        }
        else
        {
            // A plain command is removed before it runs, and after it the queue is advanced if
            // commands were already waiting behind it.
            cmdList.RemoveFirst();
            var hasNext = cmdList.Count != 0;

            if (!command.TryToExecute())
            {
                UnityEngine.Debug.LogWarning("Failed command: " + command.GetType());
                failedCommands.Add(command);
            }

            // If the queue was empty when this command ran, a command added during Execute was
            // already started by Add, so the hasNext check keeps it from running twice.
            if (hasNext && cmdList.Count != 0)
            {
                runCommand();
            }
        }
    }

    private void HandleAsyncCmdCompleted(AbstractContinuousCmd cmd)
    {
        cmd.OnCompleted -= HandleAsyncCmdCompleted;
        cmd.OnFailed -= HandleAsyncCmdFailed;

        cmdList.Remove(cmd);

        if (cmdList.Count != 0)
        {
            // After a completion the next command starts 0.25 seconds later through a coroutine;
            // after a failure it starts at once.
            CoroutineManager.Instance.RunCoroutine(runCmd());
        }
    }

    private void HandleAsyncCmdFailed(AbstractContinuousCmd cmd)
    {
        cmd.OnCompleted -= HandleAsyncCmdCompleted;
        cmd.OnFailed -= HandleAsyncCmdFailed;

        cmdList.Remove(cmd);

        failedCommands.Add(cmd);

        if (cmdList.Count != 0)
        {
            runCommand();
        }
    }

    IEnumerator runCmd()
    {
        yield return new WaitForSeconds(.25f);
        runCommand();
    }
}
