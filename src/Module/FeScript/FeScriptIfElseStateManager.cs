/*
 * Precomputes, for every label block, the line that each if or else line leads to, so a runner can
 * jump with GetNext without rescanning the text. The constructor runs CheckStatement once. It
 * points the shared LabelBlocks at each label in turn and restores its previous current state at
 * the end. ProcessIf walks the lines recursively. A block if opens a nested scan that returns the
 * line it stopped on. An else or endif closes the open block by mapping the block's start line to
 * its own line.
 */
using DalraDor.Script;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DalraDor.Module.FeScript
{
    internal class FeScriptIfElseStateManager
    {
        /// <summary>
        /// Shared with the caller; CheckStatement switches its current label while scanning.
        /// </summary>
        private LabelBlocks labelBlocks;

        private static char[] SplitChar = new char[] { ' ', '\t' };

        /// <summary>
        /// ラベル識別子:if/else (で始まる行番号)->endif (の行番号)
        /// </summary>
        private Dictionary<string, Dictionary<int, int>> IfElseState = new Dictionary<string, Dictionary<int, int>>();

        public FeScriptIfElseStateManager(LabelBlocks block)
        {
            this.labelBlocks = block;
            this.CheckStatement();
        }

        /// <summary>
        /// Returns -1 only for an unknown label; for a known label whose line has no entry,
        /// TryGetValue overwrites result with 0.
        /// </summary>
        public int GetNext(string label, int line)
        {
            int result = -1;
            if (this.IfElseState.ContainsKey(label))
            {
                this.IfElseState[label].TryGetValue(line, out result);
            }
            return result;
        }

        private void CheckStatement()
        {
            var bk_current = this.labelBlocks.ExportCurrent();

            foreach (string blockName in this.labelBlocks.EnumerateLabels())
            {
                this.labelBlocks.SetLabel(blockName);
                var stateMap = new Dictionary<int, int>();
                this.IfElseState.Add(blockName, stateMap);
                // Example for lines "if x", "a", "else", "b", "endif" at 0 to 4: the map becomes
                // {0→2, 2→4}, so the if leads to the else and the else to the endif.
                this.ProcessIf(-1, 0, stateMap);
            }

            this.labelBlocks.ImportCurrent(bk_current);
        }

        /// <summary>
        /// start is the line of the open if or else, or -1 at label level. The return value is the
        /// line where the scan stopped, so the caller resumes after it.
        /// </summary>
        private int ProcessIf(int start, int current, Dictionary<int, int> labelState)
        {
            for (; current < this.labelBlocks.TextCount; current++)
            {
                var text = this.labelBlocks.GetLine(current);
                var param = text.Split(SplitChar, StringSplitOptions.RemoveEmptyEntries);

                if (param.Length == 0)
                {
                    continue;
                }

                switch (param[0])
                {
                    case "if":
                        // A line with three or more tokens counts as a one-line if whose target is
                        // simply the following line; no nested scan is opened.
                        if (param.Length >= 3)
                        {
                            labelState.Add(current, current + 1);
                        }
                        else
                        {
                            // The nested scan returns the line that closed the block, and the
                            // loop's increment resumes after it.
                            current = this.ProcessIf(current, current + 1, labelState);
                        }
                        break;
                    case "else":
                        if (param.Length >= 2)
                        {
                            // A one-line else also ends the enclosing scan at this line.
                            labelState.Add(current, current + 1);
                            return current;
                        }
                        else
                        {
                            // A bare else closes the if at start by pointing it here, then opens
                            // its own block with the else line as the new start.
                            labelState.Add(start, current);
                            current = this.ProcessIf(current, current + 1, labelState);
                            return current;
                        }
                    case "endif":
                        // At label level, or when the open line already has a target, this endif
                        // closes no block. It is logged and skipped; at label level the scan goes on.
                        if (start < 0 || labelState.ContainsKey(start))
                        {
                            Debug.LogError(string.Format("不正な endif があるようです : {0} : {1}", this.labelBlocks.CurrentBlockName, this.labelBlocks.TextCount));
                            if (start < 0)
                            {
                                continue;
                            }
                            return current;
                        }
                        labelState.Add(start, current);
                        return current;
                }
            }

            return current;
        }
    }
}
