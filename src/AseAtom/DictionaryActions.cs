/*
 * Exposes dictionary lookups and word audio as static actions. Each shorter overload fills in the
 * arguments it lacks, HeritageSourceEnum.Default for the source and HeritagePOSEnum.Any for the
 * part of speech, and forwards to its fullest overload, which calls
 * LWDataManager.DictionaryManager. GetDefinitions reshapes the raw rows into a two-column table,
 * while ShowDefinitions formats text and shows it in a system dialog. The recording actions fetch
 * a byte buffer and hand it to the sound manager, and one variant speaks the word when no
 * recording exists. The class holds no state of its own: the data lives in DictionaryManager and
 * the UI services are reached through the context's AppMngr.
 */
using System;
using System.Collections.Generic;
using PelteMex.AseActionCommon;
using PelteMex.AseCore.Ast;
using PelteMex.Core;
using PelteMex.LWData;

namespace PelteMex.AseAtom
{
    /// <summary>
    /// Every action here except the two-argument PlayWordRecordingOrSpeakWord is flagged Hidden;
    /// that one carries a description key instead.
    /// </summary>
    [ActionAttr(category = ActionCategory.Dictionary)]
    public class DictionaryActions
    {
        #region Definitions

        // does this word have a definition
        [ActionAttr(flags = ActionFlags.Hidden)]
        public static bool HasDefinition( [ActionParam("HasDefinition1_word_desc")] string word ) {

            // The one-argument form searches the default source across every part of speech, so
            // HasDefinition("run") behaves like HasDefinition("run", Default, Any).
            return HasDefinition( word, HeritageSourceEnum.Default, HeritagePOSEnum.Any );
        }

        [ActionAttr(flags = ActionFlags.Hidden)]
        public static bool HasDefinition( [ActionParam("HasDefinition2_word_desc")] string word,
            [ActionParam(ActionParamType.Enum, "HasDefinition2_source_desc")] HeritageSourceEnum source ) {

            return HasDefinition( word, source, HeritagePOSEnum.Any );
        }

        [ActionAttr(flags = ActionFlags.Hidden)]
        public static bool HasDefinition( [ActionParam("HasDefinition3_word_desc")] string word,
            [ActionParam(ActionParamType.Enum, "HasDefinition3_source_desc")] HeritageSourceEnum source,
            [ActionParam(ActionParamType.Enum, "HasDefinition3_partOfSpeech_desc")] HeritagePOSEnum partOfSpeech ) {

            // The answer comes entirely from DictionaryManager, so any handling of a null or empty
            // word is left to it.
            return LWDataManager.DictionaryManager.HasDefinition( word, source, partOfSpeech );
        }

        // get the words "best definition", this function returns a short one line definition
        // that best fits the formatting in a grid or jumping report
        [ActionAttr(flags = ActionFlags.Hidden)]
        public static string GetBestDefinition( [ActionParam("GetBestDefinition1_word_desc")] string word ) {

            return GetBestDefinition( word, HeritageSourceEnum.Default, HeritagePOSEnum.Any );
        }

        [ActionAttr(flags = ActionFlags.Hidden)]
        public static string GetBestDefinition( [ActionParam("GetBestDefinition2_word_desc")] string word,
            [ActionParam(ActionParamType.Enum, "GetBestDefinition2_source_desc")] HeritageSourceEnum source ) {

            return GetBestDefinition( word, source, HeritagePOSEnum.Any );
        }

        [ActionAttr(flags = ActionFlags.Hidden)]
        public static string GetBestDefinition( [ActionParam("GetBestDefinition3_word_desc")] string word,
            [ActionParam(ActionParamType.Enum, "GetBestDefinition3_source_desc")] HeritageSourceEnum source,
            [ActionParam(ActionParamType.Enum, "GetBestDefinition3_partOfSpeech_desc")] HeritagePOSEnum partOfSpeech ) {

            return LWDataManager.DictionaryManager.GetBestDefinition( word, source, partOfSpeech );
        }

        // get the list of definitions for a word
        [ActionAttr(flags = ActionFlags.Hidden)]
        public static AseTableVar GetDefinitions( [ActionParam("GetDefinitions1_word_desc")] string word ) {

            return GetDefinitions( word, HeritageSourceEnum.Default, HeritagePOSEnum.Any );
        }

        [ActionAttr(flags = ActionFlags.Hidden)]
        public static AseTableVar GetDefinitions( [ActionParam("GetDefinitions2_word_desc")] string word,
            [ActionParam(ActionParamType.Enum, "GetDefinitions2_source_desc")] HeritageSourceEnum source ) {

            return GetDefinitions( word, source, HeritagePOSEnum.Any );
        }

        [ActionAttr(flags = ActionFlags.Hidden)]
        public static AseTableVar GetDefinitions( [ActionParam("GetDefinitions3_word_desc")] string word,
            [ActionParam(ActionParamType.Enum, "GetDefinitions3_source_desc")] HeritageSourceEnum source,
            [ActionParam(ActionParamType.Enum, "GetDefinitions3_partOfSpeech_desc")] HeritagePOSEnum partOfSpeech ) {

            // The first array in the list is taken as the headword, and each later array is read
            // as [definition, part of speech].
            List<string[]> list = LWDataManager.DictionaryManager.GetAllDefinitions( word, source, partOfSpeech );

            // pack these into a table
            AseTableVar table = new AseTableVar();
            table.AddColumn( "definition" );
            table.AddColumn( "part of speech" );

            // The check compares references, not contents, so only the exact first array object is
            // skipped, even if a later row holds the same strings. An empty list gives a table
            // that has the two columns but no rows.
            foreach ( string[] row in list ) {
                // skip the first one, that's the headword
                if ( row != list[0] ) {
                    // Only the first two elements of each row are copied, so every row after the
                    // headword must have at least two entries.
                    List<string> rowList = new List<string>( 2 );

                    rowList.Add( row[0] );
                    rowList.Add( row[1] );

                    table.AddRow( null, rowList );
                }
            }

            return table;
        }

        [ActionAttr(flags = ActionFlags.Hidden)]
        public static void ShowDefinitions( AtomContext context,
            [ActionParam("ShowDefinitions1_word_desc")] string word ) {
            ShowDefinitions( context, word, HeritageSourceEnum.Default, HeritagePOSEnum.Any );
        }

        [ActionAttr(flags = ActionFlags.Hidden)]
        public static void ShowDefinitions( AtomContext context,
            [ActionParam("ShowDefinitions2_word_desc")] string word,
            [ActionParam(ActionParamType.Enum, "ShowDefinitions2_source_desc")] HeritageSourceEnum source ) {

            ShowDefinitions( context, word, source, HeritagePOSEnum.Any );
        }

        [ActionAttr(flags = ActionFlags.Hidden)]
        public static void ShowDefinitions( AtomContext context,
            [ActionParam("ShowDefinitions3_word_desc")] string word,
            [ActionParam(ActionParamType.Enum, "ShowDefinitions3_source_desc")] HeritageSourceEnum source,
            [ActionParam(ActionParamType.Enum, "ShowDefinitions3_partOfSpeech_desc")] HeritagePOSEnum partOfSpeech) {

            // An empty or null word returns before any lookup, and no dialog appears.
            if ( string.IsNullOrEmpty( word ) ) {
                return;
            }

            // first get a list of definitions formatted
            string definitions = LWDataManager.DictionaryManager.GetFormattedDefinitions(
                word, source, partOfSpeech );

            // The doubled braces are String.Format escapes, so for the word "cat" the result is
            // {:ptSz=18}{:b}cat{:b-}{:ptSz=14} - No definition found..., which is the word in
            // larger bold text followed by the message in smaller text.
            if ( string.IsNullOrEmpty( definitions ) ) {
                // if nothing comes back, then provide a "not found" message
                definitions = String.Format( "{{:ptSz=18}}{{:b}}{0}{{:b-}}{{:ptSz=14}} - No definition found...", word );
            }

            // The using block disposes the dialog after ShowDlg returns. InitializeDialog must run
            // before ShowDlg so the dialog has its text, word, source and part of speech when it
            // opens.
            using ( Atom.IDefinitionDialog dlg =
                context.MainWindow.AppMngr.GetSystemDialog<Atom.IDefinitionDialog>( context.MainWindow ) ) {

                dlg.InitializeDialog( definitions, word, source, partOfSpeech );

                dlg.ShowDlg();
            }
        }

        [ActionAttr(flags = ActionFlags.Hidden)]
        public static void PlayWordRecording( AtomContext context,
            [ActionParam("PlayWordRecording1_word_desc")] string word ) {
            // Recordings are looked up only by word and part of speech; unlike the definition
            // actions, these take no source argument.
            PlayWordRecording( context, word,HeritagePOSEnum.Any );
        }

        [ActionAttr(flags = ActionFlags.Hidden)]
        public static void PlayWordRecording( AtomContext context,
            [ActionParam("PlayWordRecording2_word_desc")] string word,
            [ActionParam(ActionParamType.Enum, "PlayWordRecording2_partOfSpeech_desc")]HeritagePOSEnum partOfSpeech) {

            byte[] buf = LWDataManager.DictionaryManager.GetRecordingBuffer( word, partOfSpeech );

            // When there is no recording, a null or empty buffer, the action does nothing and
            // stays silent.
            if ( buf == null || buf.Length == 0 ) {
                return;
            }

            context.MainWindow.AppMngr.SoundManager.PlaySound( buf, true );
        }

        [ActionAttr(flags = ActionFlags.Hidden)]
        public static void PlayWordRecordingOrSpeakWord( AtomContext context,
            [ActionParam("PlayWordRecordingOrSpeakWord1_word_desc")] string word ) {
            PlayWordRecordingOrSpeakWord( context, word, HeritagePOSEnum.Any );
        }

        [ActionAttr(descriptionKey = "PlayWordRecordingOrSpeakWord2_DescriptionKey")]
        public static void PlayWordRecordingOrSpeakWord( AtomContext context,
            [ActionParam("PlayWordRecordingOrSpeakWord2_word_desc")] string word,
            [ActionParam(ActionParamType.Enum, "PlayWordRecordingOrSpeakWord2_partOfSpeech_desc")]HeritagePOSEnum partOfSpeech ) {

            byte[] buf = LWDataManager.DictionaryManager.GetRecordingBuffer( word, partOfSpeech );

            // This is where the two recording actions differ: here a missing recording falls back
            // to speech, while PlayWordRecording simply returns.
            if ( buf == null || buf.Length == 0 ) {
                // The word text itself is passed to speech. Unlike ShowDefinitions, the word is
                // not checked for empty here.
                context.MainWindow.AppMngr.SpeakText( null, word );
                return;
            }

            context.MainWindow.AppMngr.SoundManager.PlaySound( buf, true );
        }

        [ActionAttr(flags = ActionFlags.Hidden)]
        public static bool HasWordRecording( [ActionParam("HasWordRecording1_word_desc")] string word) {

            // The one-argument form checks for a recording of any part of speech.
            return HasWordRecording( word, HeritagePOSEnum.Any );
        }

        [ActionAttr(flags = ActionFlags.Hidden)]
        public static bool HasWordRecording( [ActionParam("HasWordRecording2_word_desc")] string word,
            [ActionParam(ActionParamType.Enum, "HasWordRecording2_partOfSpeech_desc")] HeritagePOSEnum partOfSpeech ) {

            // The result comes straight from DictionaryManager.HasRecording, which is separate
            // from the GetRecordingBuffer call that the play actions use.
            return LWDataManager.DictionaryManager.HasRecording( word, partOfSpeech );
        }

        #endregion
    }
}
