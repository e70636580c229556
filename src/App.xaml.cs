/*
 * Builds one shared MSAL public client from string-table values and sets the startup page URI from
 * that table when the application starts.
 */
using Microsoft.Identity.Client;
using System;
using System.Windows;
namespace TradeTable
{
    public partial class App : Application
    {
        private static readonly string ClientId = Localization.StringTable.GetString0();
        private static readonly string Tenant = Localization.StringTable.GetString1();
        /// <summary>
        /// Built once during static initialization; the true argument turns on authority validation
        /// against the Azure public cloud.
        /// </summary>
        private static readonly IPublicClientApplication clientApp = PublicClientApplicationBuilder.Create(ClientId).WithAuthority(AzureCloudInstance.AzurePublic, Tenant, true).WithDefaultRedirectUri().Build();
        public static IPublicClientApplication PublicClientApp
        {
            get { return clientApp; }
        }
        public App()
        {
            StartupUri = new Uri(Localization.StringTable.GetString2(), UriKind.Relative);
        }
    }
}
