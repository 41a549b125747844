/*
 * Contract for fetching a maintenance message in a given language, with failure reasons reported
 * through MaintenaceStatus.
 */
using Stingray.Utils.API;
using System;

namespace MeldaVex.API
{
    public enum MaintenaceStatus
    {
        NoMaintenace,
        EmptyMessage,
        NoDefault,
        ReadFailure
    }

    public interface IMaintenanceMessageRequest
    {
        string LanguageCode { get; set; }
        Uri Uri { get; set; }
        Promise<string, MaintenaceStatus> DoRequest();
    }
}
