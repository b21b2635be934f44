/*
 * Decides whether named features are switched on by checking each feature's maturity level against
 * the execution mode the server reports through the application context. Every public property
 * passes a literal feature name and a declared Maturity to AckMode. AckMode first reads the
 * server's mode, then asks for a per-feature override that, when recognised, replaces the declared
 * level. A mode admits its own level and every more mature one, with Dev the broadest and Prod the
 * narrowest. Server strings are matched exactly, and exceptions or unknown text become
 * Unspecified, which falls back to Prod mode or to the declared level. Nothing is cached, so every
 * property read repeats both server calls.
 */
using System;

namespace CyviRel.ExternalConnectors.Libs.FlaggedFeatures
{
    /// <summary>
    /// Instances keep only the context passed to the constructor and no stored answers, so two
    /// reads of the same property can differ if the server's execution mode or a feature override
    /// changes between them.
    /// </summary>
    public class ApplicationFlaggedFeatures
    {
        /// <summary>
        /// Read on every flag evaluation through its ServerAccess; because the field is internal,
        /// code in the same assembly can replace it, and later reads then go to the new context.
        /// </summary>
        internal CyviRel.Extensibility.Applications.IApplicationContext ApplicationContext;

        /// <summary>
        /// The context is stored without a null check; with a null context every server call throws
        /// inside the readers' try blocks, so each flag behaves as in Prod mode with no override
        /// and only Prod-declared features come out true.
        /// </summary>
        public ApplicationFlaggedFeatures(CyviRel.Extensibility.Applications.IApplicationContext applicationContext)
        {
            this.ApplicationContext = applicationContext;
        }

        /// <summary>
        /// Returns true when the feature's effective maturity is admitted by the server's execution
        /// mode: Dev mode admits Dev, Alpha and Prod; Alpha mode admits Alpha and Prod; Prod mode
        /// admits only Prod. Off and Unspecified effective levels are never admitted. Each call
        /// makes two server requests and keeps nothing between calls.
        /// </summary>
        internal bool AckMode(string featureName, Maturity declaredMaturity, string regKey = "")
        {
            // This reader yields only Dev, Alpha, Prod or Unspecified, so the checks below leave
            // executionMode as one of the three levels the switch handles.
            Maturity executionMode = this.TryReadingServerBinaryExecutionMode();

            // Unspecified also stands for a server error or an unexpected string, so a server that
            // cannot report its mode is treated as the narrowest mode; without this step the
            // switch would match no case and every feature would be reported off.
            if (executionMode == Maturity.Unspecified)
                executionMode = Maturity.Prod;  // falling back to product mode if not specified
            if (executionMode == Maturity.Off)
                executionMode = Maturity.Prod;  // this is not a maturity level execution mode, so treat it as Prod

            // The level declared by the calling property is the default and is replaced only when
            // the server returns a recognised override.
            Maturity effectiveMaturity = declaredMaturity;
            // Any override other than Unspecified wins, including Off: a Prod-declared feature
            // with an OFF override returns false in every mode, and a Dev-declared feature with a
            // PROD override returns true even on a Prod server.
            Maturity overrideMaturity = this.TryReadingServerFeatureFlagMaturityLevelOverride(featureName);
            if (overrideMaturity != Maturity.Unspecified)
            {
                effectiveMaturity = overrideMaturity;
            }

            // Exactly one case runs, because executionMode is Dev, Alpha or Prod by now. Example:
            // mode ALPHA, declared Dev, no override gives effective Dev, which the Alpha case
            // rejects, so the result is false; an ALPHA override for the same feature would make
            // it true.
            switch (executionMode)
            {
                case Maturity.Dev:
                    if (effectiveMaturity == Maturity.Dev || effectiveMaturity == Maturity.Alpha || effectiveMaturity == Maturity.Prod)
                        return true;
                    break;
                case Maturity.Alpha:
                    if (effectiveMaturity == Maturity.Alpha || effectiveMaturity == Maturity.Prod) 
                        return true;
                    break;
                // Prod is also where an unreadable or unknown mode ends up, so this narrowest case
                // decides whenever the server's mode could not be obtained.
                case Maturity.Prod:
                    if (effectiveMaturity == Maturity.Prod) 
                        return true;
                    break;
            }
            // Reached when the mode does not admit the effective level, which covers every Off
            // level and an Unspecified declared level left without an override.
            return false;
        }

        /// <summary>
        /// Maps the server's mode string to a Maturity by exact, case-sensitive comparison; "dev",
        /// "OFF", "UNSPECIFIED", null and any other text all give Unspecified, as does any
        /// exception thrown while asking the server.
        /// </summary>
        private Maturity TryReadingServerBinaryExecutionMode()
        {
            try
            {
                // A null string matches no case and takes the default branch, so it yields
                // Unspecified rather than an error.
                switch (this.AccessExtensibilityFfMethodForBinaryExecutionMode()) 
                {
                    case "DEV":
                        return Maturity.Dev;
                    case "ALPHA":
                        return Maturity.Alpha;
                    case "PROD":
                        return Maturity.Prod;
                    default:
                        break;
                }
            }
            catch (Exception) { }
            return Maturity.Unspecified;
        }

        /// <summary>
        /// Called only from inside its caller's try block, so a null context, a null ServerAccess
        /// or a failing server call is absorbed there and never reaches AckMode.
        /// </summary>
        private string AccessExtensibilityFfMethodForBinaryExecutionMode()
        {
            // will be "DEV"|"ALPHA"|"PROD"|"UNSPECIFIED"|"OFF"
            return this.ApplicationContext.ServerAccess.GetServerBinaryExecutionMode();
        }

        /// <summary>
        /// Unlike the mode reader, this one recognises OFF and returns Off, which lets the server
        /// disable a feature whatever its declared level. Unmatched text, null or an exception
        /// yields Unspecified, and then the declared level stands.
        /// </summary>
        private Maturity TryReadingServerFeatureFlagMaturityLevelOverride(string featureName)
        {
            try
            {
                // The feature name is passed through unchanged, so the override is looked up by
                // the exact string each property supplies, casing included.
                switch (this.AccessExtensibilityServerFfOverride(featureName))
                {
                    case "OFF":
                        return Maturity.Off;
                    case "DEV":
                        return Maturity.Dev;
                    case "ALPHA":
                        return Maturity.Alpha;
                    case "PROD":
                        return Maturity.Prod;
                    default:
                        break;
                }
            }
            catch (Exception) { }
            return Maturity.Unspecified;
        }

        private string AccessExtensibilityServerFfOverride(string featureName) // should be "DEV"|"ALPHA"|"PROD"|"OFF"|"UNSPECIFIED"
        {
            return this.ApplicationContext.ServerAccess.GetServerFeatureFlagMaturityLevelOverride(featureName);
        }

        /// <summary>
        /// Every property below recomputes its answer on each read by passing a literal feature
        /// name and a declared level to AckMode. The literal, not the property name, is the
        /// override key, so editing it changes which server override applies. A Prod-declared flag
        /// like this one is true in all three modes unless an override says otherwise.
        /// </summary>
        public bool AllowDeselectClass { get { return this.AckMode("AllowDeselectClass", Maturity.Prod); } }
        public bool AnalyticsForFTSLanguagesOfVault { get { return this.AckMode("AnalyticsForFTSLanguagesOfVault", Maturity.Prod); } }
        /// <summary>
        /// Declared Alpha: true when the server runs in Dev or Alpha mode, and false in Prod mode
        /// or when the mode cannot be read, unless an override changes the effective level.
        /// </summary>
        public bool AutomaticReindexing { get { return this.AckMode("AutomaticReindexing", Maturity.Alpha); } }
        public bool BatchedRelevanceScoreRecalcWithMSSQL { get { return this.AckMode("BatchedRelevanceScoreRecalcWithMSSQL", Maturity.Prod); } }
        public bool BlockEnlistingTransactionsOffline { get { return this.AckMode("BlockEnlistingTransactionsOffline", Maturity.Alpha); } }
        public bool ConnectorPlainTextExtraction { get { return this.AckMode("ConnectorPlainTextExtraction", Maturity.Prod); } }
        public bool DtSearchInSeparateProcess { get { return this.AckMode("DtSearchInSeparateProcess", Maturity.Prod); } }
        public bool EdgeRuntimeFixedVersionInstall { get { return this.AckMode("EdgeRuntimeFixedVersionInstall", Maturity.Prod); } }
        public bool ExternalRepositoryObjectMigration { get { return this.AckMode("ExternalRepositoryObjectMigration", Maturity.Prod); } }
        public bool ExtRepDtSearchTextExtratorFallbackInMFServer { get { return this.AckMode("ExtRepDtSearchTextExtratorFallbackInMFServer", Maturity.Prod); } }
        /// <summary>
        /// Uses a separate literal from ExternalRepositoryObjectMigration, so each has its own
        /// server override and the two can resolve differently.
        /// </summary>
        public bool F13626_ExternalRepositoryObjectMigrationPhase2 { get { return this.AckMode("F13626_ExternalRepositoryObjectMigrationPhase2", Maturity.Prod); } }
        public bool F14140_AnonymousAuthentication { get { return this.AckMode("F14140_AnonymousAuthentication", Maturity.Prod); } }
        /// <summary>
        /// Declared Dev: true only when the server reports DEV mode. On an Alpha server a DEV
        /// override still gives false, an ALPHA override gives true there, and a PROD override
        /// makes it true in every mode.
        /// </summary>
        public bool F14416_NewWebUIExt { get { return this.AckMode("F14416_NewWebUIExt", Maturity.Dev); } }
        public bool F15565_NewWebReactMetadataCard { get { return this.AckMode("F15565_NewWebReactMetadataCard", Maturity.Alpha); } }
        public bool F1942_EOT { get { return this.AckMode("F1942_EOT", Maturity.Prod); } }
        public bool F19538_FullControlOfVaultCanUsePluginReplication { get { return this.AckMode("F19538_FullControlOfVaultCanUsePluginReplication", Maturity.Prod); } }
        public bool F25539_GroundLinkForServiceFabricAndMultiServer { get { return this.AckMode("F25539_GroundLinkForServiceFabricAndMultiServer", Maturity.Prod); } }
        public bool F25807_HomeScreen { get { return this.AckMode("F25807_HomeScreen", Maturity.Alpha); } }
        public bool F25863_NewWebESignSupport { get { return this.AckMode("F25863_NewWebESignSupport", Maturity.Prod); } }
        /// <summary>
        /// These two share a number prefix but pass different literals, so they are looked up and
        /// overridden independently.
        /// </summary>
        public bool F26555_AddNewVersionBasedOnConflictObject { get { return this.AckMode("F26555_AddNewVersionBasedOnConflictObject", Maturity.Prod); } }
        public bool F26555_AllowAllSeeDeletedConflictObjects { get { return this.AckMode("F26555_AllowAllSeeDeletedConflictObjects", Maturity.Prod); } }
        public bool F28881_ServerConfigurationAPI { get { return this.AckMode("F28881_ServerConfigurationAPI", Maturity.Prod); } }
        public bool F29744_SharedIndexConfiguration { get { return this.AckMode("F29744_SharedIndexConfiguration", Maturity.Prod); } }
        public bool F30696_WOPICoAuthoringMSM { get { return this.AckMode("F30696_WOPICoAuthoringMSM", Maturity.Prod); } }
        public bool F31628_LoggingConfigurationFromOneDb { get { return this.AckMode("F31628_LoggingConfigurationFromOneDb", Maturity.Prod); } }
        public bool F35171_CoauthoringSupportForNewWeb { get { return this.AckMode("F35171_CoauthoringSupportForNewWeb", Maturity.Prod); } }
        /// <summary>
        /// The literal starts with a lowercase letter and is sent to the server with this exact
        /// casing as the override key.
        /// </summary>
        public bool f4063_UpgradeLogicalDestructionTimestamp { get { return this.AckMode("f4063_UpgradeLogicalDestructionTimestamp", Maturity.Prod); } }
        public bool F41409_VaultAdminCanInstallVaultAppsAndVBScripts { get { return this.AckMode("F41409_VaultAdminCanInstallVaultAppsAndVBScripts", Maturity.Prod); } }
        public bool F41518_ACLChangeFTSIndexing { get { return this.AckMode("F41518_ACLChangeFTSIndexing", Maturity.Prod); } }
        public bool F41639_IgnoreStaticRelevanceOrderWithVaultDBQueries { get { return this.AckMode("F41639_IgnoreStaticRelevanceOrderWithVaultDBQueries", Maturity.Prod); } }
        public bool F4215_ExternalRepo_OauthAuthentication { get { return this.AckMode("F4215_ExternalRepo_OauthAuthentication", Maturity.Dev); } }
        /// <summary>
        /// Declared Off: no execution mode admits Off, so this is false on every server unless the
        /// server returns a DEV, ALPHA or PROD override for this name, which is then checked like
        /// any other level.
        /// </summary>
        public bool F42303_openInDesktop { get { return this.AckMode("F42303_openInDesktop", Maturity.Off); } }
        public bool F44722_EventLogRefreshUI { get { return this.AckMode("F44722_EventLogRefreshUI", Maturity.Prod); } }
        public bool F45135_CyviRel_Mentions_UserMentionedInDocumentComment_Generates_Email_To_User { get { return this.AckMode("F45135_CyviRel_Mentions_UserMentionedInDocumentComment_Generates_Email_To_User", Maturity.Alpha); } }
        public bool F46186_WidgetOpenDocument { get { return this.AckMode("F46186_WidgetOpenDocument", Maturity.Alpha); } }
        public bool F46393_VaultAppDependencies { get { return this.AckMode("F46393_VaultAppDependencies", Maturity.Prod); } }
        public bool F48299_CustomObjectTypeIcons { get { return this.AckMode("F48299_CustomObjectTypeIcons", Maturity.Prod); } }
        public bool F48733_DesktopFacelift2022 { get { return this.AckMode("F48733_DesktopFacelift2022", Maturity.Prod); } }
        public bool F49056_ActivityFeed_Web { get { return this.AckMode("F49056_ActivityFeed_Web", Maturity.Dev); } }
        public bool f49220_AnonymousHttpService { get { return this.AckMode("f49220_AnonymousHttpService", Maturity.Prod); } }
        public bool F49499_ExternalConnectorHostAnalytics { get { return this.AckMode("F49499_ExternalConnectorHostAnalytics", Maturity.Dev); } }
        public bool F50605_SortingAcrossAllPagesInViews { get { return this.AckMode("F50605_SortingAcrossAllPagesInViews", Maturity.Prod); } }
        /// <summary>
        /// Two flags with one prefix and different literals; each reads its own override, and both
        /// default to Prod.
        /// </summary>
        public bool f52888_RequiredProperties_ApiCall { get { return this.AckMode("f52888_RequiredProperties_ApiCall", Maturity.Prod); } }
        public bool f52888_RequiredProperties_VaultApps { get { return this.AckMode("f52888_RequiredProperties_VaultApps", Maturity.Prod); } }
        public bool F53587_RelaxValidationForRequiredProperties { get { return this.AckMode("F53587_RelaxValidationForRequiredProperties", Maturity.Prod); } }
        public bool f54845_VaultAppSigning { get { return this.AckMode("f54845_VaultAppSigning", Maturity.Dev); } }
        public bool F55075_DiscoveryDashboardUpdate { get { return this.AckMode("F55075_DiscoveryDashboardUpdate", Maturity.Dev); } }
        public bool F55129_NewOutlookAddOn { get { return this.AckMode("F55129_NewOutlookAddOn", Maturity.Dev); } }
        public bool F55579_DefaultWebClientConfiguration { get { return this.AckMode("F55579_DefaultWebClientConfiguration", Maturity.Prod); } }
        public bool F56984_SmartSearchLanguageAnalysis { get { return this.AckMode("F56984_SmartSearchLanguageAnalysis", Maturity.Dev); } }
        /// <summary>
        /// Another Off-declared flag; with no override it is false even on a Dev server.
        /// </summary>
        public bool F57078_Show_ActivityFeed { get { return this.AckMode("F57078_Show_ActivityFeed", Maturity.Off); } }
        public bool F57290_ServerExposesEventSubscription { get { return this.AckMode("F57290_ServerExposesEventSubscription", Maturity.Prod); } }
        public bool F57453_SkippedIndexing { get { return this.AckMode("F57453_SkippedIndexing", Maturity.Dev); } }
        public bool F58029_UpgradeFeatures_EventLogUIRefresh { get { return this.AckMode("F58029_UpgradeFeatures_EventLogUIRefresh", Maturity.Prod); } }
        public bool F58433_NewLinkPlaceholders { get { return this.AckMode("F58433_NewLinkPlaceholders", Maturity.Alpha); } }
        public bool F60755_MFClientComPort { get { return this.AckMode("F60755_MFClientComPort", Maturity.Dev); } }
        public bool F60757_ShareableLink_NewWeb { get { return this.AckMode("F60757_ShareableLink_NewWeb", Maturity.Alpha); } }
        public bool F60763_CopyInternalLinkDesktopClient { get { return this.AckMode("F60763_CopyInternalLinkDesktopClient", Maturity.Dev); } }
        public bool F62241_SaveSearchAsView { get { return this.AckMode("F62241_SaveSearchAsView", Maturity.Dev); } }
        public bool FastNavigationIncompatibleAppsUIInMFShell { get { return this.AckMode("FastNavigationIncompatibleAppsUIInMFShell", Maturity.Prod); } }
        public bool FastNavigationInMFShell { get { return this.AckMode("FastNavigationInMFShell", Maturity.Prod); } }
        public bool MetadataCardConfVirtualNamespace { get { return this.AckMode("MetadataCardConfVirtualNamespace", Maturity.Prod); } }
        public bool MetadataRefsCheckInOfficeAddin { get { return this.AckMode("MetadataRefsCheckInOfficeAddin", Maturity.Prod); } }
        public bool MetadataRefsToDataFile { get { return this.AckMode("MetadataRefsToDataFile", Maturity.Prod); } }
        public bool MF1_212AdvancedOffline { get { return this.AckMode("MF1_212AdvancedOffline", Maturity.Prod); } }
        public bool MFAppPlatformTerminateTimeout { get { return this.AckMode("MFAppPlatformTerminateTimeout", Maturity.Prod); } }
        public bool MFShellOptimizedListingContentFetch { get { return this.AckMode("MFShellOptimizedListingContentFetch", Maturity.Prod); } }
        public bool PinboardIconAndNavigationOpt { get { return this.AckMode("PinboardIconAndNavigationOpt", Maturity.Prod); } }
        public bool ReplicationDeferredUpdatePhase { get { return this.AckMode("ReplicationDeferredUpdatePhase", Maturity.Prod); } }
        public bool RepositoryHostCrawlerDisplayDataEx { get { return this.AckMode("RepositoryHostCrawlerDisplayDataEx", Maturity.Off); } }
        public bool RetryOnBlobServiceTimeout { get { return this.AckMode("RetryOnBlobServiceTimeout", Maturity.Prod); } }
        /// <summary>
        /// This is its own key, not derived from the line above, so enabling one through an
        /// override leaves the other at its declared Prod level.
        /// </summary>
        public bool RetryOnBlobServiceTimeout2 { get { return this.AckMode("RetryOnBlobServiceTimeout2", Maturity.Prod); } }
        public bool ScriptRecursionDiagnostics { get { return this.AckMode("ScriptRecursionDiagnostics", Maturity.Alpha); } }
        public bool SearchOptions { get { return this.AckMode("SearchOptions", Maturity.Alpha); } }
        /// <summary>
        /// Declared Off, so it stays false unless a recognised level is returned as an override; an
        /// OFF or unrecognised override leaves it false as well.
        /// </summary>
        public bool SensitiveLogMessages { get { return this.AckMode("SensitiveLogMessages", Maturity.Off); } }
        public bool SmartSearchNativeSearchResultsPaging { get { return this.AckMode("SmartSearchNativeSearchResultsPaging", Maturity.Alpha); } }
        public bool SourcesValueListAsManaged { get { return this.AckMode("SourcesValueListAsManaged", Maturity.Off); } }
        public bool SynchronousSetToEditModeAndFocus { get { return this.AckMode("SynchronousSetToEditModeAndFocus", Maturity.Prod); } }
        public bool T13337_Disable_parent_while_saving_metadata { get { return this.AckMode("T13337_Disable_parent_while_saving_metadata", Maturity.Prod); } }
        public bool T136485_DatasetDeletedCondition { get { return this.AckMode("T136485_DatasetDeletedCondition", Maturity.Prod); } }
        public bool T139815_ConfirmDialogMoveView { get { return this.AckMode("T139815_ConfirmDialogMoveView", Maturity.Prod); } }
        public bool T139949_NeedAbilityToRenamePins { get { return this.AckMode("T139949_NeedAbilityToRenamePins", Maturity.Prod); } }
        public bool T146275_UnmanagedInfoCache { get { return this.AckMode("T146275_UnmanagedInfoCache", Maturity.Prod); } }
        public bool T146596_DtSearchTempDirUnderVaultTempDir { get { return this.AckMode("T146596_DtSearchTempDirUnderVaultTempDir", Maturity.Prod); } }
        /// <summary>
        /// Declared Off: a PROD override turns it on in every mode, while an ALPHA override turns
        /// it on only in Dev and Alpha modes.
        /// </summary>
        public bool T150592_MFShellViewDataCacherFreezeFix { get { return this.AckMode("T150592_MFShellViewDataCacherFreezeFix", Maturity.Off); } }
        /// <summary>
        /// Both flags share a prefix and the Dev level, but each has its own override key.
        /// </summary>
        public bool T152247_ClientNoParentWindow { get { return this.AckMode("T152247_ClientNoParentWindow", Maturity.Dev); } }
        public bool T152247_ClientWaitFromUIThread { get { return this.AckMode("T152247_ClientWaitFromUIThread", Maturity.Dev); } }
        public bool T152315_PrefillableClassOnMetadataCard { get { return this.AckMode("T152315_PrefillableClassOnMetadataCard", Maturity.Alpha); } }
        public bool T153371_DoNotDispatchWMPaintInsideMessageFilter { get { return this.AckMode("T153371_DoNotDispatchWMPaintInsideMessageFilter", Maturity.Alpha); } }
        public bool T154644_CurrentTimestampIfInvalid { get { return this.AckMode("T154644_CurrentTimestampIfInvalid", Maturity.Prod); } }
        public bool T155231_IgnoreEditPermissionsOnClassChange { get { return this.AckMode("T155231_IgnoreEditPermissionsOnClassChange", Maturity.Alpha); } }
        public bool T156048_DisableAssignmentNotificationPerUser { get { return this.AckMode("T156048_DisableAssignmentNotificationPerUser", Maturity.Prod); } }
        public bool T156116_BlockReplicationWorkingDirectories { get { return this.AckMode("T156116_BlockReplicationWorkingDirectories", Maturity.Prod); } }
        public bool T156199_SetPropertiesFixACL { get { return this.AckMode("T156199_SetPropertiesFixACL", Maturity.Alpha); } }
        public bool T156248_CreateDBLoginWithoutDropping { get { return this.AckMode("T156248_CreateDBLoginWithoutDropping", Maturity.Prod); } }
        public bool T157281_CoordinatedMaintenanceForIndexers { get { return this.AckMode("T157281_CoordinatedMaintenanceForIndexers", Maturity.Prod); } }
        public bool T158021_ReadReplicationPackagesFromNewLocation { get { return this.AckMode("T158021_ReadReplicationPackagesFromNewLocation", Maturity.Prod); } }
        /// <summary>
        /// Same prefix as the line above but a different level: with no overrides a Dev server gets
        /// true for both, while Alpha and Prod servers get true for the read flag and false for
        /// this write flag.
        /// </summary>
        public bool T158021_WriteReplicationPackagesToNewLocation { get { return this.AckMode("T158021_WriteReplicationPackagesToNewLocation", Maturity.Dev); } }
        public bool T158244_ImprovedTemplatePerformance { get { return this.AckMode("T158244_ImprovedTemplatePerformance", Maturity.Prod); } }
        public bool T158992_EnableEditableTimestampInMetadataCard { get { return this.AckMode("T158992_EnableEditableTimestampInMetadataCard", Maturity.Prod); } }
        public bool T159136_PregenerateViewerFiles { get { return this.AckMode("T159136_PregenerateViewerFiles", Maturity.Prod); } }
        public bool T159398_PinboardGroups { get { return this.AckMode("T159398_PinboardGroups", Maturity.Prod); } }
        public bool T159768_IndexLock_UsedByAnotherProcess { get { return this.AckMode("T159768_IndexLock_UsedByAnotherProcess", Maturity.Prod); } }
        public bool T159850_DBSessionTimeout { get { return this.AckMode("T159850_DBSessionTimeout", Maturity.Alpha); } }
        public bool T160003_CachedIsLoggedInUser { get { return this.AckMode("T160003_CachedIsLoggedInUser", Maturity.Prod); } }
        public bool T160025_RepositoryLocalProcessing { get { return this.AckMode("T160025_RepositoryLocalProcessing", Maturity.Prod); } }
        public bool T160071_Win11DesktopClientMenuBar { get { return this.AckMode("T160071_Win11DesktopClientMenuBar", Maturity.Prod); } }
        public bool T160498_ExtLocLinkFileClosing { get { return this.AckMode("T160498_ExtLocLinkFileClosing", Maturity.Prod); } }
        public bool T161242_GetResurrectedObjectsWithInternalId { get { return this.AckMode("T161242_GetResurrectedObjectsWithInternalId", Maturity.Prod); } }
        public bool T161478_DtSearchSkipEmailHeaders { get { return this.AckMode("T161478_DtSearchSkipEmailHeaders", Maturity.Prod); } }
        public bool T161782_SearchWithinViewColumns { get { return this.AckMode("T161782_SearchWithinViewColumns", Maturity.Prod); } }
        public bool T161866_ImproveOfflineStructuralPerformance { get { return this.AckMode("T161866_ImproveOfflineStructuralPerformance", Maturity.Prod); } }
        public bool T162297_CheckedOutDuplicateDetection { get { return this.AckMode("T162297_CheckedOutDuplicateDetection", Maturity.Prod); } }
        public bool T162549_UnifiedPasswordHashes { get { return this.AckMode("T162549_UnifiedPasswordHashes", Maturity.Alpha); } }
        public bool T162823_LCIVersionToAfterCheckInChangesFinalize { get { return this.AckMode("T162823_LCIVersionToAfterCheckInChangesFinalize", Maturity.Prod); } }
        public bool T162988_EmbeddedDocPropUpdateAsUser { get { return this.AckMode("T162988_EmbeddedDocPropUpdateAsUser", Maturity.Prod); } }
        public bool T163252_ShowChildrenInHierarchicalView { get { return this.AckMode("T163252_ShowChildrenInHierarchicalView", Maturity.Prod); } }
        public bool T163804_TLS12OnlyForBlob { get { return this.AckMode("T163804_TLS12OnlyForBlob", Maturity.Prod); } }
        public bool T20320_RefreshOpenViews { get { return this.AckMode("T20320_RefreshOpenViews", Maturity.Prod); } }
        public bool T59014_RemoveDuplicateSearchResults { get { return this.AckMode("T59014_RemoveDuplicateSearchResults", Maturity.Dev); } }
        public bool UIExtOpenLinksInAlternativeBrowser { get { return this.AckMode("UIExtOpenLinksInAlternativeBrowser", Maturity.Prod); } }
        public bool us12161_ExcludeMigratedObjectFromReplication { get { return this.AckMode("us12161_ExcludeMigratedObjectFromReplication", Maturity.Prod); } }
        public bool us12163_ReplicateHistoryVersionsOfMigratedObjects { get { return this.AckMode("us12163_ReplicateHistoryVersionsOfMigratedObjects", Maturity.Prod); } }
        /// <summary>
        /// Shares a suffix with F29744_SharedIndexConfiguration but has a different literal and
        /// declared level, so the two resolve separately: this one is off by default while the
        /// other is Prod.
        /// </summary>
        public bool us18597_SharedIndexConfiguration { get { return this.AckMode("us18597_SharedIndexConfiguration", Maturity.Off); } }
        public bool us19720_AzureBlobStorageV12 { get { return this.AckMode("us19720_AzureBlobStorageV12", Maturity.Off); } }
        public bool us23337_AzureKeyVaultForNewCloud { get { return this.AckMode("us23337_AzureKeyVaultForNewCloud", Maturity.Dev); } }
        public bool us23735_GetDefaultReplicationConfiguration { get { return this.AckMode("us23735_GetDefaultReplicationConfiguration", Maturity.Prod); } }
        public bool us29153_ShareViews { get { return this.AckMode("us29153_ShareViews", Maturity.Prod); } }
        public bool us31228_PropertyActionStateTransitionTime { get { return this.AckMode("us31228_PropertyActionStateTransitionTime", Maturity.Prod); } }
        public bool us31996_IndexerAnalytics { get { return this.AckMode("us31996_IndexerAnalytics", Maturity.Off); } }
        public bool us33490_MFAnalyticsLoginAccountAuthenticationType { get { return this.AckMode("us33490_MFAnalyticsLoginAccountAuthenticationType", Maturity.Off); } }
        public bool us33924_MFAnalyticsLogin { get { return this.AckMode("us33924_MFAnalyticsLogin", Maturity.Off); } }
        public bool us35048_ClientSettings { get { return this.AckMode("us35048_ClientSettings", Maturity.Prod); } }
        public bool us35138_BroadcastVaultVariablesChanged { get { return this.AckMode("us35138_BroadcastVaultVariablesChanged", Maturity.Prod); } }
        public bool us37012_FileLockModes { get { return this.AckMode("us37012_FileLockModes", Maturity.Prod); } }
        public bool us38442_MsmThumbnails { get { return this.AckMode("us38442_MsmThumbnails", Maturity.Prod); } }
        public bool us41163_SessionPersistencePhase2 { get { return this.AckMode("us41163_SessionPersistencePhase2", Maturity.Prod); } }
        public bool us41372_LocalServerAdminRightsLimiter { get { return this.AckMode("us41372_LocalServerAdminRightsLimiter", Maturity.Prod); } }
        public bool us43086_ImprovedIDOLHA { get { return this.AckMode("us43086_ImprovedIDOLHA", Maturity.Prod); } }
        public bool us43952_ObjectTypeIconsUpgrade { get { return this.AckMode("us43952_ObjectTypeIconsUpgrade", Maturity.Prod); } }
        public bool us46277_LoginAccountAnalyticsForClient { get { return this.AckMode("us46277_LoginAccountAnalyticsForClient", Maturity.Prod); } }
        public bool us46535_RemoveUnreferencedUserVisibleACLInMultipleTasks { get { return this.AckMode("us46535_RemoveUnreferencedUserVisibleACLInMultipleTasks", Maturity.Prod); } }
        public bool us46536_LicenseTypeAnalyticsForClient { get { return this.AckMode("us46536_LicenseTypeAnalyticsForClient", Maturity.Prod); } }
        public bool us47188_ScheduledJobAdjustableGracePeriod { get { return this.AckMode("us47188_ScheduledJobAdjustableGracePeriod", Maturity.Prod); } }
        /// <summary>
        /// Declared Dev, so it is false when the server's mode cannot be read and falls back to
        /// Prod, unless a PROD override is returned.
        /// </summary>
        public bool us47520_SmartSearchWithMetis { get { return this.AckMode("us47520_SmartSearchWithMetis", Maturity.Dev); } }
        public bool us47609_SmartSearchIsOperator { get { return this.AckMode("us47609_SmartSearchIsOperator", Maturity.Prod); } }
        public bool us47997_ShareViewsColumnSettings { get { return this.AckMode("us47997_ShareViewsColumnSettings", Maturity.Prod); } }
        public bool us49498_SwitchFromCLRUDFToTSQL { get { return this.AckMode("us49498_SwitchFromCLRUDFToTSQL", Maturity.Alpha); } }
        public bool us50551_BuiltInShareObjectType { get { return this.AckMode("us50551_BuiltInShareObjectType", Maturity.Dev); } }
        public bool us51501_BatchProcessorFilteringEnhacements { get { return this.AckMode("us51501_BatchProcessorFilteringEnhacements", Maturity.Dev); } }
        public bool us52477_PriorityBetweenIndexingPipelines { get { return this.AckMode("us52477_PriorityBetweenIndexingPipelines", Maturity.Prod); } }
        public bool us52484_IndexRebuildWithTwoTimestamps { get { return this.AckMode("us52484_IndexRebuildWithTwoTimestamps", Maturity.Prod); } }
        public bool us52628_MAXDOPToOne { get { return this.AckMode("us52628_MAXDOPToOne", Maturity.Dev); } }
        public bool us53749_AnalyticsEventThrottling { get { return this.AckMode("us53749_AnalyticsEventThrottling", Maturity.Prod); } }
        public bool us53757_IndexManagement { get { return this.AckMode("us53757_IndexManagement", Maturity.Dev); } }
        public bool us54169_LoggedInUsersFromDBInMSM { get { return this.AckMode("us54169_LoggedInUsersFromDBInMSM", Maturity.Prod); } }
        public bool us54510_SmartMigrationOriginalPathInfo { get { return this.AckMode("us54510_SmartMigrationOriginalPathInfo", Maturity.Dev); } }
        public bool us54556_SmartSearchRelevancyRankingOrder { get { return this.AckMode("us54556_SmartSearchRelevancyRankingOrder", Maturity.Prod); } }
        public bool us55137_AnalyticsOpenReadOnlyOrCheckoutDuration { get { return this.AckMode("us55137_AnalyticsOpenReadOnlyOrCheckoutDuration", Maturity.Prod); } }
        public bool us55141_TimeTypicalOpenViewEvent { get { return this.AckMode("us55141_TimeTypicalOpenViewEvent", Maturity.Prod); } }
        public bool us55177_AzureKeyVaultForMSM { get { return this.AckMode("us55177_AzureKeyVaultForMSM", Maturity.Prod); } }
        public bool us59261_DoesNotContainOperatorEmptyLookup { get { return this.AckMode("us59261_DoesNotContainOperatorEmptyLookup", Maturity.Prod); } }
        public bool us60712_AutomaticExtDBColumnRefresh { get { return this.AckMode("us60712_AutomaticExtDBColumnRefresh", Maturity.Dev); } }
        /// <summary>
        /// The literal begins with uppercase letters, unlike the neighbouring keys with the same
        /// prefix, and is sent exactly as written.
        /// </summary>
        public bool US60761_ShareableLink_DataAnalyticsWeb { get { return this.AckMode("US60761_ShareableLink_DataAnalyticsWeb", Maturity.Dev); } }
        public bool us61148_MassConfirmOrIgnoreDuplicateEmailInCyviRel { get { return this.AckMode("us61148_MassConfirmOrIgnoreDuplicateEmailInCyviRel", Maturity.Dev); } }
        public bool us61150_ShowHideBlankTemplates { get { return this.AckMode("us61150_ShowHideBlankTemplates", Maturity.Dev); } }
        public bool us61312_EmailDuplicateCheckFromAnySource { get { return this.AckMode("us61312_EmailDuplicateCheckFromAnySource", Maturity.Dev); } }
        public bool V15088_ImportADUsersInBatches { get { return this.AckMode("V15088_ImportADUsersInBatches", Maturity.Prod); } }
        public bool V20514_JoinOnpremToOnedb { get { return this.AckMode("V20514_JoinOnpremToOnedb", Maturity.Prod); } }
        public bool V21818_ExtOTFallbackMode { get { return this.AckMode("V21818_ExtOTFallbackMode", Maturity.Alpha); } }
        public bool V26237_GreenLights { get { return this.AckMode("V26237_GreenLights", Maturity.Dev); } }
        public bool V26328_AI_RSA_Signed_JWT { get { return this.AckMode("V26328_AI_RSA_Signed_JWT", Maturity.Dev); } }
        public bool V29686_AddUserTaskIDs { get { return this.AckMode("V29686_AddUserTaskIDs", Maturity.Alpha); } }
        public bool V30656_CycleMfserverOnedbSecret { get { return this.AckMode("V30656_CycleMfserverOnedbSecret", Maturity.Prod); } }
        public bool V35858_Pbkdf2HashCapability { get { return this.AckMode("V35858_Pbkdf2HashCapability", Maturity.Prod); } }
        /// <summary>
        /// Both literals in this pair are declared Prod, yet an OFF override on one leaves the
        /// other true.
        /// </summary>
        public bool V35858_UsePbkdf2HashWithNewPasswords { get { return this.AckMode("V35858_UsePbkdf2HashWithNewPasswords", Maturity.Prod); } }
        public bool V36755_RsaAesEncryption { get { return this.AckMode("V36755_RsaAesEncryption", Maturity.Prod); } }
        public bool V37821_Smart_Classifier_gRPC { get { return this.AckMode("V37821_Smart_Classifier_gRPC", Maturity.Alpha); } }
        public bool V39168_Knowledge_Graph_gRPC { get { return this.AckMode("V39168_Knowledge_Graph_gRPC", Maturity.Alpha); } }
        public bool V39169_Smart_Metadata_gRPC { get { return this.AckMode("V39169_Smart_Metadata_gRPC", Maturity.Alpha); } }
        public bool V40040_LogReplicationTransport { get { return this.AckMode("V40040_LogReplicationTransport", Maturity.Prod); } }
        public bool V40387_AsyncTasksRangeAPI { get { return this.AckMode("V40387_AsyncTasksRangeAPI", Maturity.Prod); } }
        public bool V40995_SimplifiedPermissions { get { return this.AckMode("V40995_SimplifiedPermissions", Maturity.Prod); } }
        public bool V41951_VaultAdminModifyExportedDataSets { get { return this.AckMode("V41951_VaultAdminModifyExportedDataSets", Maturity.Dev); } }
        public bool V41956_VaultAdminCanConfigureExtMailSource { get { return this.AckMode("V41956_VaultAdminCanConfigureExtMailSource", Maturity.Prod); } }
        public bool V42475_LimitedParallelContentProcessing { get { return this.AckMode("V42475_LimitedParallelContentProcessing", Maturity.Alpha); } }
        public bool V42637_MFAppPlatformTemp { get { return this.AckMode("V42637_MFAppPlatformTemp", Maturity.Prod); } }
        public bool V42954_AllowUnchangedOrSignedScriptsInImport { get { return this.AckMode("V42954_AllowUnchangedOrSignedScriptsInImport", Maturity.Dev); } }
        public bool V43201_DuplicatesView { get { return this.AckMode("V43201_DuplicatesView", Maturity.Prod); } }
        public bool V43526_MultiThreadedVaultAttach { get { return this.AckMode("V43526_MultiThreadedVaultAttach", Maturity.Prod); } }
        public bool V45950_NewCloudServerAuthConfs { get { return this.AckMode("V45950_NewCloudServerAuthConfs", Maturity.Dev); } }
        public bool V49857_MultipleDuplicateItemsWithoutSeeingPrompt { get { return this.AckMode("V49857_MultipleDuplicateItemsWithoutSeeingPrompt", Maturity.Prod); } }
        public bool V52903_AppLoggingPath { get { return this.AckMode("V52903_AppLoggingPath", Maturity.Prod); } }
        public bool V54451_CommonTextExtractionPipelineAndProperties { get { return this.AckMode("V54451_CommonTextExtractionPipelineAndProperties", Maturity.Alpha); } }
        public bool V54770_Log_Retry_Mechanism { get { return this.AckMode("V54770_Log_Retry_Mechanism", Maturity.Prod); } }
        public bool V56182_NewConfigurationMenuOutlookAddInMFAdmin { get { return this.AckMode("V56182_NewConfigurationMenuOutlookAddInMFAdmin", Maturity.Dev); } }
        public bool V56766_SmartMetadataAnyClassificationProperty { get { return this.AckMode("V56766_SmartMetadataAnyClassificationProperty", Maturity.Prod); } }
        public bool V58506_VaultAdminConfigureCheckIn { get { return this.AckMode("V58506_VaultAdminConfigureCheckIn", Maturity.Prod); } }
        public bool V59687_CustomDateFormatForCalculatedProperties { get { return this.AckMode("V59687_CustomDateFormatForCalculatedProperties", Maturity.Prod); } }
        public bool V60711_PreventCSVInjectionsInExportedValues { get { return this.AckMode("V60711_PreventCSVInjectionsInExportedValues", Maturity.Prod); } }
        public bool V61446_VaultSpecificAutomaticLogoutSettings { get { return this.AckMode("V61446_VaultSpecificAutomaticLogoutSettings", Maturity.Dev); } }
        public bool V61531_MFServerIgnoresAttachVaultOptions { get { return this.AckMode("V61531_MFServerIgnoresAttachVaultOptions", Maturity.Dev); } }
        public bool V62364_DisableNotificationsOnVaultLevel { get { return this.AckMode("V62364_DisableNotificationsOnVaultLevel", Maturity.Prod); } }
        /// <summary>
        /// True here means the server reported DEV mode, or that an override returned for this
        /// literal was admitted by the mode.
        /// </summary>
        public bool VaultApplicationFFTest { get { return this.AckMode("VaultApplicationFFTest", Maturity.Dev); } }
        public bool VaultAppSpecSimplification { get { return this.AckMode("VaultAppSpecSimplification", Maturity.Dev); } }
        public bool VRStepVerifyIndexedWords { get { return this.AckMode("VRStepVerifyIndexedWords", Maturity.Prod); } }
        public bool WebView2ForOAuth2 { get { return this.AckMode("WebView2ForOAuth2", Maturity.Prod); } }
        /// <summary>
        /// Like every property above, this getter makes two server requests per read, so callers
        /// that test several flags, or the same flag repeatedly, pay that cost on each read.
        /// </summary>
        public bool WebView2ForSAML { get { return this.AckMode("WebView2ForSAML", Maturity.Prod); } }
    }
}
