/*
 * Keeps a three-by-three grid of DLM text boxes consistent. For each index 1 to 3 there is an Sd,
 * an Osd and an Mdl box, and whenever one of them changes, its text is parsed as an integer,
 * clamped to 0..1000, written back and stored in the matching property of _dataSet_Dlm. The same
 * handler then reads the other two boxes of that index from panelDlm and colours boxes red or
 * black to show whether the order Osd <= Sd <= Mdl holds. Unparsable input is replaced by a
 * default and that default is stored instead: 16 for Sd and Osd boxes, 100 for Mdl boxes. The nine
 * cases differ only in which box, which neighbours and which property they use, so a change to one
 * case usually has to be repeated in its two siblings of the same kind.
 */
using System;
using System.Drawing;
using System.Text.Json;
using System.Windows.Forms;

namespace Wallbox_Verwaltungs_Tool
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// One TextChanged handler serves all nine DLM boxes and picks its work by the sender's
        /// Name, so a box renamed in the designer falls through to the default branch, which only
        /// logs. Because it rewrites the sender's Text, it can run re-entrantly. A correction such
        /// as '1200' becoming '1000' raises TextChanged again, and the handler runs a second time
        /// on the corrected text before the first pass has stored its value.
        /// </summary>
        private void PanelDlmTextBoxTriple_TextChanged(object sender, EventArgs e)
        {
            // The outer try only guards what the per-case try blocks leave uncovered. Each case
            // catches its own parse failures, so an exception reaching the final catch is only
            // logged, and no default is written.
            try
            {
                // Senders that are not a TextBox are ignored without any log entry. Only TextBox
                // senders reach the name switch and, for unknown names, the default branch's log
                // entry.
                if (sender is TextBox currentTextBox)
                {
                    //********************************************************************************
                    // PANEL DLM.
                    //********************************************************************************
                    // Check if this Textbox is inside Panel DLM.
                    switch (currentTextBox.Name)
                    {
                        //***********************************
                        // VALIDATE INPUT.
                        //***********************************

                        //--------------------------------
                        case "textBoxSd1Dlm":
                            {
                                // Get input.
                                try
                                {
                                    // Convert.ToInt32 throws for empty text, letters, a lone '-'
                                    // or values outside the int range, and the catch below then
                                    // writes '16' and stores 16. Every keystroke raises
                                    // TextChanged, so deleting all digits to type a new number
                                    // immediately puts '16' in the box. The neighbour reads
                                    // further down share this try, so an unparsable neighbour text
                                    // also ends in that catch and resets this box.
                                    int enteredValue = Convert.ToInt32(currentTextBox.Text);

                                    // Validate input.
                                    if (enteredValue < 0)
                                    {
                                        // Clamping to the range 0..1000: '-5' becomes 0, and the
                                        // write-back after the colour step turns the text into
                                        // '0'. The colour checks and the stored property both use
                                        // the clamped value, not the typed one.
                                        enteredValue = 0; // Correction.
                                    }
                                    else if (enteredValue > 1000)
                                    {
                                        // Example: '1500' becomes 1000. Since the text then
                                        // differs from what was typed, the write-back raises
                                        // TextChanged again and this case runs once more on
                                        // '1000', storing the same value.
                                        enteredValue = 1000; // Correction.
                                    }

                                    // Get values from neighbour textBoxes
                                    if (flowLayoutPanelMain.Controls["panelDlm"] is Panel panelDlm)
                                    {
                                        // The neighbours of index 1 are the Osd and Mdl boxes of
                                        // the same row. ControlCollection's string indexer matches
                                        // Name case-insensitively, only among direct children, and
                                        // yields null when nothing matches. If panelDlm or either
                                        // box is missing, the colour step is skipped, while the
                                        // value is still written back and stored.
                                        if (panelDlm.Controls["textBoxOsd1Dlm"] is TextBox textBoxOsd1Dlm &&
                                            panelDlm.Controls["textBoxMdl1Dlm"] is TextBox textBoxMdl1Dlm)
                                        {
                                            // Neighbour values are parsed from the boxes on every
                                            // change, not taken from _dataSet_Dlm, so the colours
                                            // follow what the boxes currently show.
                                            int osdValue = Convert.ToInt32(textBoxOsd1Dlm.Text);
                                            int mdlValue = Convert.ToInt32(textBoxMdl1Dlm.Text);

                                            // Attention indicator.
                                            if (enteredValue < osdValue)
                                            {
                                                // Red when Sd is below Osd, e.g. Sd1 = 10 with Osd1
                                                // = 16.
                                                currentTextBox.ForeColor = Color.Red;
                                            }
                                            else if (enteredValue > mdlValue)
                                            {
                                                // Red when Sd exceeds Mdl, e.g. Sd1 = 1000 after
                                                // clamping '1200', with Mdl1 = 100.
                                                currentTextBox.ForeColor = Color.Red;
                                            }
                                            else
                                            {
                                                // Black only when Osd <= Sd <= Mdl, e.g. 16 <= 20 <=
                                                // 100. This case recolours only itself. The Osd and
                                                // Mdl boxes keep the colour their own last change
                                                // gave them, even if this change resolved or created
                                                // their conflict.
                                                currentTextBox.ForeColor = Color.Black;
                                            }
                                        }
                                    }

                                    // Write back (maybe corrected).
                                    currentTextBox.Text = enteredValue.ToString();

                                    //..........................
                                    // Update data set (maybe corrected).
                                    _dataSet_Dlm.SubDistributionLimit1 = enteredValue;

                                } // try

                                // Validation fails.
                                catch
                                {
                                    // Error correction.
                                    // Set standard old value.
                                    currentTextBox.Text = "16";

                                    //..........................
                                    // Update data set (corrected).
                                    _dataSet_Dlm.SubDistributionLimit1 = 16;

                                } // catch

                                // Each case ends here, so an input or a parse failure in one box
                                // never touches the properties of the other eight.
                                break;
                            } // Subdistribution limit 1.


                        //--------------------------------
                        case "textBoxSd2Dlm":
                            {
                                // Get input.
                                try
                                {
                                    // Same steps as the index-1 Sd case, now for index 2: parse,
                                    // clamp to 0..1000, compare against Osd2 and Mdl2, write back
                                    // and store in SubDistributionLimit2. A failed parse resets
                                    // the box to '16'.
                                    int enteredValue = Convert.ToInt32(currentTextBox.Text);

                                    // Validate input.
                                    if (enteredValue < 0)
                                    {
                                        enteredValue = 0; // Correction.
                                    }
                                    else if (enteredValue > 1000)
                                    {
                                        enteredValue = 1000; // Correction.
                                    }

                                    // Get values from neighbour textBoxes
                                    if (flowLayoutPanelMain.Controls["panelDlm"] is Panel panelDlm)
                                    {
                                        // Index-2 neighbours. If either one is missing from
                                        // panelDlm, the colour check is skipped but the value is
                                        // still stored.
                                        if (panelDlm.Controls["textBoxOsd2Dlm"] is TextBox textBoxOsd2Dlm &&
                                            panelDlm.Controls["textBoxMdl2Dlm"] is TextBox textBoxMdl2Dlm)
                                        {
                                            int osdValue = Convert.ToInt32(textBoxOsd2Dlm.Text);
                                            int mdlValue = Convert.ToInt32(textBoxMdl2Dlm.Text);

                                            // Attention indicator.
                                            if (enteredValue < osdValue)
                                            {
                                                currentTextBox.ForeColor = Color.Red;
                                            }
                                            else if (enteredValue > mdlValue)
                                            {
                                                currentTextBox.ForeColor = Color.Red;
                                            }
                                            else
                                            {
                                                currentTextBox.ForeColor = Color.Black;
                                            }
                                        }
                                    }

                                    // Write back (maybe corrected).
                                    currentTextBox.Text = enteredValue.ToString();

                                    //..........................
                                    // Update data set (maybe corrected).
                                    _dataSet_Dlm.SubDistributionLimit2 = enteredValue;

                                } // try

                                // Validation fails.
                                catch
                                {
                                    // Error correction.
                                    // Set standard old value.
                                    currentTextBox.Text = "16";

                                    //..........................
                                    // Update data set (corrected).
                                    _dataSet_Dlm.SubDistributionLimit2 = 16;

                                } // catch


                                break;
                            } // Subdistribution limit 2.


                        //--------------------------------
                        case "textBoxSd3Dlm":
                            {
                                // Get input.
                                try
                                {
                                    // Index-3 copy of the Sd logic, with the same bounds and the
                                    // same fallback of 16, storing into SubDistributionLimit3.
                                    int enteredValue = Convert.ToInt32(currentTextBox.Text);

                                    // Validate input.
                                    if (enteredValue < 0)
                                    {
                                        enteredValue = 0; // Correction.
                                    }
                                    else if (enteredValue > 1000)
                                    {
                                        enteredValue = 1000; // Correction.
                                    }

                                    // Get values from neighbour textBoxes
                                    if (flowLayoutPanelMain.Controls["panelDlm"] is Panel panelDlm)
                                    {
                                        // Reads Osd3 and Mdl3. Red here means Sd3 lies outside the
                                        // interval Osd3..Mdl3.
                                        if (panelDlm.Controls["textBoxOsd3Dlm"] is TextBox textBoxOsd3Dlm &&
                                            panelDlm.Controls["textBoxMdl3Dlm"] is TextBox textBoxMdl3Dlm)
                                        {
                                            int osdValue = Convert.ToInt32(textBoxOsd3Dlm.Text);
                                            int mdlValue = Convert.ToInt32(textBoxMdl3Dlm.Text);

                                            // Attention indicator.
                                            if (enteredValue < osdValue)
                                            {
                                                currentTextBox.ForeColor = Color.Red;
                                            }
                                            else if (enteredValue > mdlValue)
                                            {
                                                currentTextBox.ForeColor = Color.Red;
                                            }
                                            else
                                            {
                                                currentTextBox.ForeColor = Color.Black;
                                            }
                                        }
                                    }

                                    // Write back (maybe corrected).
                                    currentTextBox.Text = enteredValue.ToString();

                                    //..........................
                                    // Update data set (maybe corrected).
                                    _dataSet_Dlm.SubDistributionLimit3 = enteredValue;

                                } // try

                                // Validation fails.
                                catch
                                {
                                    // Error correction.
                                    // Set standard old value.
                                    currentTextBox.Text = "16";

                                    //..........................
                                    // Update data set (corrected).
                                    _dataSet_Dlm.SubDistributionLimit3 = 16;

                                } // catch


                                break;
                            } // Subdistribution limit 3.


                        //--------------------------------
                        case "textBoxOsd1Dlm":
                            {
                                // Get input.
                                try
                                {
                                    // Osd case: parsed and clamped like the Sd boxes, with the
                                    // same fallback of 16. Its rule is one-sided, because an Osd
                                    // value is judged only against Sd, never against Mdl.
                                    int enteredValue = Convert.ToInt32(currentTextBox.Text);

                                    // Validate input.
                                    if (enteredValue < 0)
                                    {
                                        enteredValue = 0; // Correction.
                                    }
                                    else if (enteredValue > 1000)
                                    {
                                        enteredValue = 1000; // Correction.
                                    }

                                    // Get values from neighbour textBoxes
                                    if (flowLayoutPanelMain.Controls["panelDlm"] is Panel panelDlm)
                                    {
                                        // The neighbours of Osd1 are Sd1 and Mdl1. Mdl1 is read
                                        // only to decide whether the neighbours may be cleared to
                                        // black, not to judge Osd1 itself.
                                        if (panelDlm.Controls["textBoxSd1Dlm"] is TextBox textBoxSd1Dlm &&
                                            panelDlm.Controls["textBoxMdl1Dlm"] is TextBox textBoxMdl1Dlm)
                                        {
                                            int sdValue = Convert.ToInt32(textBoxSd1Dlm.Text);
                                            int mdlValue = Convert.ToInt32(textBoxMdl1Dlm.Text);

                                            // Attention indicator.
                                            if (enteredValue > sdValue)
                                            {
                                                // Red when Osd exceeds Sd, e.g. Osd1 = 20 with Sd1 =
                                                // 16. In this branch the neighbours keep their
                                                // colours.
                                                currentTextBox.ForeColor = Color.Red;
                                            }
                                            else
                                            {
                                                // Osd <= Sd holds here, so the lower bound of the Sd
                                                // box is met and the neighbours can be checked
                                                // again.
                                                currentTextBox.ForeColor = Color.Black;

                                                // Correction of neighors.
                                                if (sdValue <= mdlValue)
                                                {
                                                    // Sd1 turns black only if its upper bound also
                                                    // holds. With Osd1 <= Sd1 already known, Sd1 <= Mdl1
                                                    // means both of its conditions pass. Nothing here
                                                    // sets Sd1 red, so a broken upper bound leaves its
                                                    // colour as it was.
                                                    textBoxSd1Dlm.ForeColor = Color.Black;
                                                }

                                                // The same comparison seen from the Mdl side, so
                                                // Mdl1 and Sd1 are cleared together or not at all.
                                                // With Sd1 = 16 and Mdl1 = 100 both turn black; with
                                                // Sd1 = 16 and Mdl1 = 10 neither changes.
                                                if (mdlValue >= sdValue)
                                                {
                                                    textBoxMdl1Dlm.ForeColor = Color.Black;
                                                }
                                            }
                                        }
                                    }

                                    // Write back (maybe corrected).
                                    currentTextBox.Text = enteredValue.ToString();

                                    //..........................
                                    // Update data set (maybe corrected).
                                    _dataSet_Dlm.OperatorSubDistributionLimit1 = enteredValue;

                                } // try

                                // Validation fails.
                                catch
                                {
                                    // Error correction.
                                    // Set standard old value.
                                    currentTextBox.Text = "16";

                                    //..........................
                                    // Update data set (corrected).
                                    _dataSet_Dlm.OperatorSubDistributionLimit1 = 16;

                                } // catch

                                // In both the try path and the catch path,
                                // OperatorSubDistributionLimit1 is set before this break, either
                                // to the clamped value or to 16.
                                break;
                            } // Set subdistribution limit 1 by DLM operator.


                        //--------------------------------
                        case "textBoxOsd2Dlm":
                            {
                                // Get input.
                                try
                                {
                                    // Index-2 copy of the Osd logic: clamp to 0..1000, red when
                                    // above Sd2, fallback 16, stored in
                                    // OperatorSubDistributionLimit2.
                                    int enteredValue = Convert.ToInt32(currentTextBox.Text);

                                    // Validate input.
                                    if (enteredValue < 0)
                                    {
                                        enteredValue = 0; // Correction.
                                    }
                                    else if (enteredValue > 1000)
                                    {
                                        enteredValue = 1000; // Correction.
                                    }

                                    // Get values from neighbour textBoxes
                                    if (flowLayoutPanelMain.Controls["panelDlm"] is Panel panelDlm)
                                    {
                                        // Sd2 and Mdl2 are read here. Mdl2 only gates the black
                                        // reset of the two neighbours.
                                        if (panelDlm.Controls["textBoxSd2Dlm"] is TextBox textBoxSd2Dlm &&
                                            panelDlm.Controls["textBoxMdl2Dlm"] is TextBox textBoxMdl2Dlm)
                                        {
                                            int sdValue = Convert.ToInt32(textBoxSd2Dlm.Text);
                                            int mdlValue = Convert.ToInt32(textBoxMdl2Dlm.Text);

                                            // Attention indicator.
                                            if (enteredValue > sdValue)
                                            {
                                                currentTextBox.ForeColor = Color.Red;
                                            }
                                            else
                                            {
                                                // Example: Osd2 = 10, Sd2 = 16 and Mdl2 = 100 leave
                                                // all three boxes of index 2 black.
                                                currentTextBox.ForeColor = Color.Black;

                                                // Correction of neighors.
                                                if (sdValue <= mdlValue)
                                                {
                                                    textBoxSd2Dlm.ForeColor = Color.Black;
                                                }

                                                if (mdlValue >= sdValue)
                                                {
                                                    textBoxMdl2Dlm.ForeColor = Color.Black;
                                                }
                                            }
                                        }
                                    }

                                    // Write back (maybe corrected).
                                    currentTextBox.Text = enteredValue.ToString();

                                    //..........................
                                    // Update data set (maybe corrected).
                                    _dataSet_Dlm.OperatorSubDistributionLimit2 = enteredValue;

                                } // try

                                // Validation fails.
                                catch
                                {
                                    // Error correction.
                                    // Set standard old value.
                                    currentTextBox.Text = "16";

                                    //..........................
                                    // Update data set (corrected).
                                    _dataSet_Dlm.OperatorSubDistributionLimit2 = 16;

                                } // catch

                                break;
                            } // Set subdistribution limit 2 by DLM operator.


                        //--------------------------------
                        case "textBoxOsd3Dlm":
                            {
                                // Get input.
                                try
                                {
                                    // Index-3 copy of the Osd logic, storing into
                                    // OperatorSubDistributionLimit3.
                                    int enteredValue = Convert.ToInt32(currentTextBox.Text);

                                    // Validate input.
                                    if (enteredValue < 0)
                                    {
                                        enteredValue = 0; // Correction.
                                    }
                                    else if (enteredValue > 1000)
                                    {
                                        enteredValue = 1000; // Correction.
                                    }

                                    // Get values from neighbour textBoxes
                                    if (flowLayoutPanelMain.Controls["panelDlm"] is Panel panelDlm)
                                    {
                                        // If Sd3 or Mdl3 holds unparsable text, the parse below
                                        // throws, and Osd3 is reset to '16' even when its own
                                        // input was valid.
                                        if (panelDlm.Controls["textBoxSd3Dlm"] is TextBox textBoxSd3Dlm &&
                                            panelDlm.Controls["textBoxMdl3Dlm"] is TextBox textBoxMdl3Dlm)
                                        {
                                            int sdValue = Convert.ToInt32(textBoxSd3Dlm.Text);
                                            int mdlValue = Convert.ToInt32(textBoxMdl3Dlm.Text);

                                            // Attention indicator.
                                            if (enteredValue > sdValue)
                                            {
                                                currentTextBox.ForeColor = Color.Red;
                                            }
                                            else
                                            {
                                                currentTextBox.ForeColor = Color.Black;

                                                // Correction of neighors.
                                                if (sdValue <= mdlValue)
                                                {
                                                    textBoxSd3Dlm.ForeColor = Color.Black;
                                                }

                                                // Both neighbour resets depend on the same test, Sd3
                                                // <= Mdl3, just written from opposite sides.
                                                if (mdlValue >= sdValue)
                                                {
                                                    textBoxMdl3Dlm.ForeColor = Color.Black;
                                                }
                                            }
                                        }
                                    }

                                    // Write back (maybe corrected).
                                    currentTextBox.Text = enteredValue.ToString();

                                    //..........................
                                    // Update data set (maybe corrected).
                                    _dataSet_Dlm.OperatorSubDistributionLimit3 = enteredValue;

                                } // try

                                // Validation fails.
                                catch
                                {
                                    // Error correction.
                                    // Set standard old value.
                                    currentTextBox.Text = "16";

                                    //..........................
                                    // Update data set (corrected).
                                    _dataSet_Dlm.OperatorSubDistributionLimit3 = 16;

                                } // catch

                                break;
                            } // Set subdistribution limit 3 by DLM operator.


                        //--------------------------------
                        case "textBoxMdl1Dlm":
                            {
                                // Get input.
                                try
                                {
                                    // Mdl case: the same clamp to 0..1000, but a failed parse
                                    // falls back to '100' and stores 100 in
                                    // MainDistributionLimit1.
                                    int enteredValue = Convert.ToInt32(currentTextBox.Text);

                                    // Validate input.
                                    if (enteredValue < 0)
                                    {
                                        enteredValue = 0; // Correction.
                                    }
                                    else if (enteredValue > 1000)
                                    {
                                        enteredValue = 1000; // Correction.
                                    }

                                    // Get values from neighbour textBoxes
                                    if (flowLayoutPanelMain.Controls["panelDlm"] is Panel panelDlm)
                                    {
                                        // Mdl1 is judged against Sd1 only. Osd1 is read so that
                                        // its colour can be worked out again after a valid Mdl1
                                        // entry.
                                        if (panelDlm.Controls["textBoxSd1Dlm"] is TextBox textBoxSd1Dlm &&
                                            panelDlm.Controls["textBoxOsd1Dlm"] is TextBox textBoxOsd1Dlm)
                                        {
                                            int sdValue = Convert.ToInt32(textBoxSd1Dlm.Text);
                                            int osdValue = Convert.ToInt32(textBoxOsd1Dlm.Text);

                                            // Attention indicator.
                                            if (enteredValue < sdValue)
                                            {
                                                // Red when Mdl is below Sd, e.g. Mdl1 = 10 with Sd1
                                                // = 16. In this branch the neighbours keep their
                                                // colours.
                                                currentTextBox.ForeColor = Color.Red;
                                            }
                                            else
                                            {
                                                // Sd1 <= Mdl1 holds here, so the Mdl box and the
                                                // upper bound of Sd1 pass. Sd1 is then set black
                                                // without being checked against Osd1; that
                                                // comparison is applied to the Osd1 box in the test
                                                // below instead. Example: Sd1 = 16, Osd1 = 20, Mdl1
                                                // = 50 leaves Sd1 black and Osd1 red.
                                                currentTextBox.ForeColor = Color.Black;

                                                // Correction of neighors.
                                                textBoxSd1Dlm.ForeColor = Color.Black;

                                                // Unlike the Osd case, this branch can set its
                                                // neighbour red too. Osd1 is recoloured from Osd1 >
                                                // Sd1 in both directions, the same rule the Osd1
                                                // case applies to itself.
                                                if (osdValue > sdValue)
                                                {
                                                    textBoxOsd1Dlm.ForeColor = Color.Red;
                                                }
                                                else
                                                {
                                                    // Example: Osd1 = 10 with Sd1 = 16 gives black.
                                                    textBoxOsd1Dlm.ForeColor = Color.Black;
                                                }
                                            }
                                        }
                                    }

                                    // Write back (maybe corrected).
                                    currentTextBox.Text = enteredValue.ToString();

                                    //..........................
                                    // Update data set (maybe corrected).
                                    _dataSet_Dlm.MainDistributionLimit1 = enteredValue;

                                } // try

                                // Validation fails.
                                catch
                                {
                                    // Error correction.
                                    // Set standard old value.
                                    currentTextBox.Text = "100";

                                    //..........................
                                    // Update data set (corrected).
                                    _dataSet_Dlm.MainDistributionLimit1 = 100;

                                } // catch

                                break;
                            } // Main distribution limit 1.


                        //--------------------------------
                        case "textBoxMdl2Dlm":
                            {
                                // Get input.
                                try
                                {
                                    // Index-2 copy of the Mdl logic, with the fallback '100'
                                    // stored in MainDistributionLimit2.
                                    int enteredValue = Convert.ToInt32(currentTextBox.Text);

                                    // Validate input.
                                    if (enteredValue < 0)
                                    {
                                        enteredValue = 0; // Correction.
                                    }
                                    else if (enteredValue > 1000)
                                    {
                                        enteredValue = 1000; // Correction.
                                    }

                                    // Get values from neighbour textBoxes
                                    if (flowLayoutPanelMain.Controls["panelDlm"] is Panel panelDlm)
                                    {
                                        // Reads Sd2 and Osd2. A missing box skips the colouring,
                                        // but MainDistributionLimit2 is still set.
                                        if (panelDlm.Controls["textBoxSd2Dlm"] is TextBox textBoxSd2Dlm &&
                                            panelDlm.Controls["textBoxOsd2Dlm"] is TextBox textBoxOsd2Dlm)
                                        {
                                            int sdValue = Convert.ToInt32(textBoxSd2Dlm.Text);
                                            int osdValue = Convert.ToInt32(textBoxOsd2Dlm.Text);

                                            // Attention indicator.
                                            if (enteredValue < sdValue)
                                            {
                                                currentTextBox.ForeColor = Color.Red;
                                            }
                                            else
                                            {
                                                currentTextBox.ForeColor = Color.Black;

                                                // Correction of neighors.
                                                textBoxSd2Dlm.ForeColor = Color.Black;

                                                // The colour of Osd2 is decided from Osd2 > Sd2
                                                // alone. This branch is reached only when Mdl2 >=
                                                // Sd2, so Mdl2 plays no further part.
                                                if (osdValue > sdValue)
                                                {
                                                    textBoxOsd2Dlm.ForeColor = Color.Red;
                                                }
                                                else
                                                {
                                                    textBoxOsd2Dlm.ForeColor = Color.Black;
                                                }
                                            }
                                        }
                                    }

                                    // Write back (maybe corrected).
                                    currentTextBox.Text = enteredValue.ToString();

                                    //..........................
                                    // Update data set (maybe corrected).
                                    _dataSet_Dlm.MainDistributionLimit2 = enteredValue;

                                } // try

                                // Validation fails.
                                catch
                                {
                                    // Error correction.
                                    // Set standard old value.
                                    currentTextBox.Text = "100";

                                    //..........................
                                    // Update data set (corrected).
                                    _dataSet_Dlm.MainDistributionLimit2 = 100;

                                } // catch

                                break;
                            } // Main distribution limit 2.


                        //--------------------------------
                        case "textBoxMdl3Dlm":
                            {
                                // Get input.
                                try
                                {
                                    // Index-3 copy of the Mdl logic, storing into
                                    // MainDistributionLimit3.
                                    int enteredValue = Convert.ToInt32(currentTextBox.Text);

                                    // Validate input.
                                    if (enteredValue < 0)
                                    {
                                        enteredValue = 0; // Correction.
                                    }
                                    else if (enteredValue > 1000)
                                    {
                                        enteredValue = 1000; // Correction.
                                    }

                                    // Get values from neighbour textBoxes
                                    if (flowLayoutPanelMain.Controls["panelDlm"] is Panel panelDlm)
                                    {
                                        // Sd3 and Osd3 feed the checks below. If either one is
                                        // unparsable, this case resets Mdl3 to '100'.
                                        if (panelDlm.Controls["textBoxSd3Dlm"] is TextBox textBoxSd3Dlm &&
                                            panelDlm.Controls["textBoxOsd3Dlm"] is TextBox textBoxOsd3Dlm)
                                        {
                                            int sdValue = Convert.ToInt32(textBoxSd3Dlm.Text);
                                            int osdValue = Convert.ToInt32(textBoxOsd3Dlm.Text);

                                            // Attention indicator.
                                            if (enteredValue < sdValue)
                                            {
                                                currentTextBox.ForeColor = Color.Red;
                                            }
                                            else
                                            {
                                                currentTextBox.ForeColor = Color.Black;

                                                // Correction of neighors.
                                                textBoxSd3Dlm.ForeColor = Color.Black;

                                                // Example: Sd3 = 16, Osd3 = 16 and Mdl3 = 100 leave
                                                // all three black, since 16 > 16 is false.
                                                if (osdValue > sdValue)
                                                {
                                                    textBoxOsd3Dlm.ForeColor = Color.Red;
                                                }
                                                else
                                                {
                                                    textBoxOsd3Dlm.ForeColor = Color.Black;
                                                }
                                            }
                                        }
                                    }

                                    // Write back (maybe corrected).
                                    currentTextBox.Text = enteredValue.ToString();

                                    //..........................
                                    // Update data set (maybe corrected).
                                    _dataSet_Dlm.MainDistributionLimit3 = enteredValue;

                                } // try

                                // Validation fails.
                                catch
                                {
                                    // Error correction.
                                    // Set standard old value.
                                    currentTextBox.Text = "100";

                                    //..........................
                                    // Update data set (corrected).
                                    _dataSet_Dlm.MainDistributionLimit3 = 100;

                                } // catch

                                break;
                            } // Main distribution limit 3.


                        //--------------------------------
                        default:
                            {
                                // Reached for a TextBox whose Name matches none of the nine cases,
                                // for instance if this handler is attached to another box. Nothing
                                // is changed or stored; only an error is logged.
                                LogHelper.Logger.Error("PanelDlmTextBoxTriple_TextChanged: Default reached");
                                break;
                            } // Default.
                    }
                }
            }
            catch (Exception ex)
            {
                // Logs the exception object along with the message. The user is not told, and no
                // default value is written from here.
                LogHelper.Logger.Error(ex, "PanelDlmTextBoxTriple_TextChanged: Textbox triple TextChanged event error");
            }
        } // PanelDlmTextBoxTriple_TextChanged.
    }
}
