/*
 * Keeps translations current by queueing DownloadStringsTask jobs on the game context. Jobs are
 * queued for the current language when the user connects, for a newly selected language, and for
 * each language reported as modified. Each task receives the locally cached version of its
 * language and reports back to OnGetStrings. OnGetStrings stores the returned table and passes a
 * new LanguageSource to TranslationManager. An optional ITextVerifyHandler can filter which
 * modified languages are downloaded.
 */
using System;
using Drarorel.Collections;
using Drarorel.Context;
using Drarorel.Multiplayer.Games;
using Drarorel.Multiplayer.Runtime.Tasks;
using Drarorel.Runtime;
using Drarorel.Runtime.Services;
using Drarorel.SDK.Localization.Internal;
using Drarorel.SDK.Runtime.StateHandling;
using Drarorel.Runtime.StateHandling;
using Drarorel.Utilities;

namespace Drarorel.SDK.Localization.StateHandling
{
    public class DefaultTextStateHandler : ITextStateHandler
    {
        public DefaultTextStateHandler()
        {
        }

        public void OnUserConnected()
        {
            string languageCode;
            // Nothing is requested when no current language is set.
            if(StringUtil.IsNotNullOrEmpty(languageCode = TranslationManager.CURRENT_LANGUAGE_CODE))
            {
                ContextContainer.GameContext.AddTask(new DownloadStringsTask(languageCode, TranslationStorage.getCachedLanguageVersion(languageCode), OnGetStrings));
            }
        }

        public void OnSelectedLanguageChanged(string newLanguageCode, TimeSpan downloadDelay,bool forceDownload = false)
        {
            if(StringUtil.IsNotNullOrEmpty(newLanguageCode))
            {
                // The delay is passed on, and the task receives the inverse of forceDownload.
                ContextContainer.GameContext.AddTask(new DownloadStringsTask(newLanguageCode, TranslationStorage.getCachedLanguageVersion(newLanguageCode), downloadDelay, !forceDownload, OnGetStrings));
            }
        }

        private void OnGetStrings(string languageCode, CompletionArgs<VersionedContent<CustomTable>> args)
        {
            // Failed, empty or missing results are dropped, and this method then leaves storage
            // and TranslationManager untouched.
            if(args == null || args.HasError || args.Result == null || CustomTable.IsNullOrEmpty(args.Result.Value))
            {
                return;
            }
            // Storage is updated before TranslationManager is notified of the new strings.
            TranslationStorage.Store(languageCode, args.Result);
            // The new language source carries the downloaded version and the language code.
            var lg = new LanguageSource(LanguageData.FromReadOnlyLanguage(args.Result.Value), args.Result.Version) { Code = languageCode };
            TranslationManager.OnStringsUpdated(languageCode, args.Result.Version, lg);
        }

        /// <summary>
        /// Runs on every language string set and acquires strings to replace the ones specified in modifiedLanguages.
        /// </summary>
        /// <param name="modifiedLanguages">Modified languages.</param>
        public void HandleStringsModified(Collection<string> modifiedLanguages)
        {
            if (CollectionUtil.IsNullOrEmpty(modifiedLanguages))
            {
                return;
            }

            // TryGet may return null, in which case no language is filtered out.
            ITextVerifyHandler textVerifyHandler = InstanceProvider.TryGet<ITextVerifyHandler>();

            for (int i = 0; i < modifiedLanguages.Count; i++)
            {
                // Languages rejected by the verifier are skipped; each remaining one gets its own
                // download task.
                if (textVerifyHandler != null && !textVerifyHandler.IsValid(modifiedLanguages[i]))
                {
                    continue;
                }

                ContextContainer.GameContext.AddTask(new DownloadStringsTask(modifiedLanguages[i], TranslationStorage.getCachedLanguageVersion(modifiedLanguages[i]), OnGetStrings));
            }
        }
    }
}
