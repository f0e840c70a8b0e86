/*
 * Revit external application that sets up the add-in when Revit starts and cleans up when it
 * closes. OnStartup creates and clears the log file, then creates one external event with its
 * handler and gives both to the two dockable-pane pages. It then registers those panes, subscribes
 * to view activation and builds a ribbon tab holding three command buttons. Each view activation
 * stores the event's document and caches the UIApplication and Application in static fields.
 * OnShutdown logs a closing message and then deletes the session temp files.
 */
using System;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using System.IO;
using System.Windows.Forms;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI.Events;
using System.Windows.Automation;
using System.Windows.Interop;
using System.Security.AccessControl;
using System.Security.Principal;

namespace Dranenix.GarmeRen
{
    class ExtAppSAPannel : IExternalApplication
    {
        // cached variables as you'll need them TO Deal with External Event Handlers!!
        internal static UIControlledApplication _cachedUiCtrApp = null;
        /// <summary>
        /// This is the ID of the first registered pane, built from FiPublicValues.SAPannelGuid.
        /// </summary>
        internal static DockablePaneId _cachedPaneId = null;
        /// <summary>
        /// The single page instance that is registered as the first pane's content.
        /// </summary>
        internal static MainWindowPaletteSA _cachedDefaultMainPage = null;

        // cached variables as you'll need them TO Deal with Event Handlers!!
        internal static Autodesk.Revit.ApplicationServices.Application _cachedApplication = null;
        /// <summary>
        /// This stays null until the first view activation, and is refreshed on each activation
        /// after that.
        /// </summary>
        internal static UIApplication _cachedUIApplication = null;

        //ARRET
        public Result OnShutdown(UIControlledApplication application)
        {
            // OnStartup must have created myFiLoger first; otherwise this call has no logger to
            // use.
            FiPublicValues.myFiLoger.Message("******************************** End COMMAND FROM ExtAppDranenixViewer *************", 0);
            // This runs after the log message, because Fisalog.log is one of the paths it removes.
            FiPublicValues.DeleteTempFiles();   
            
            return Result.Succeeded;
        }
        //demarrage
        public Result OnStartup(UIControlledApplication application)
        {
            // The logger is created before anything else, because the catch block below and the
            // view handler both rely on it. Vider then empties the file so each session starts
            // fresh.
            FiPublicValues.myFiLoger = new FiLog(FiPublicValues.sPathFiLog);
            FiPublicValues.myFiLoger.Vider();
            FiPublicValues.myFiLoger.Message("******************************** Begin COMMAND FROM ExtAppDranenixViewer *************", 0);
            try
            {
                EventHandlerDranenix eventHandlerSAPannel = new EventHandlerDranenix();

                // One event and one handler are created here and passed to both pages, so a Raise
                // from either page runs the same handler.
                ExternalEvent externalEventSA = ExternalEvent.Create(eventHandlerSAPannel);

                _cachedUiCtrApp = application;
                // Show et Hide de la palette passent par elle.
                FiPublicValues.m_Application = application;

                // From now on, every view activation for the rest of the session runs
                // application_ViewActivated.
                _cachedUiCtrApp.ViewActivated += new EventHandler<ViewActivatedEventArgs>(application_ViewActivated);

                _cachedDefaultMainPage = new MainWindowPaletteSA(externalEventSA, eventHandlerSAPannel);
                _cachedPaneId = new DockablePaneId(FiPublicValues.SAPannelGuid);


                DockablePaneProviderData currentState = new DockablePaneProviderData();
                currentState.FrameworkElement = _cachedDefaultMainPage;
                currentState.InitialState = new DockablePaneState();
                currentState.InitialState.DockPosition = DockPosition.Tabbed;
                currentState.InitialState.TabBehind = DockablePanes.BuiltInDockablePanes.PropertiesPalette;

                // The page is registered under SAPannelGuid with the given title as the pane
                // caption.
                _cachedUiCtrApp.RegisterDockablePane(_cachedPaneId, "Select Air - BRANDCO", _cachedDefaultMainPage);

                FiPublicValues.myFiLoger.Message("Registrable dock panel SA=" + _cachedPaneId.Guid.ToString(), 0);

                // Le navigateur Dranenix, construit comme la palette avec l'évènement externe et son gestionnaire.
                MainWindowDranenix dranenixPage = new MainWindowDranenix(externalEventSA, eventHandlerSAPannel);
                // The second pane uses its own GUID, which must differ from the first pane's.
                _cachedUiCtrApp.RegisterDockablePane(new DockablePaneId(FiPublicValues.DranenixGuid), "Dranenix", dranenixPage);

                FiPublicValues.myFiLoger.Message("Registrable dock panel Dranenix=" + FiPublicValues.DranenixGuid.ToString(), 0);

                // Onglet Ventalis : un panneau et ses trois boutons.
                string sPathDll = System.Reflection.Assembly.GetExecutingAssembly().Location;
                _cachedUiCtrApp.CreateRibbonTab("Ventalis");
                RibbonPanel ribbonPanel = _cachedUiCtrApp.CreateRibbonPanel("Ventalis", "Ventalis");
                // Each icon file must exist in the Icones folder. A missing icon makes
                // AddPushButton throw into the catch block below, and the remaining buttons are
                // then skipped.
                FiPublicValues.AddPushButton(ribbonPanel, "SelectAir", "Select Air", sPathDll, "Dranenix.GarmeRen.SelectAir", "SelectAir.png", "Affiche la palette Select Air");
                FiPublicValues.AddPushButton(ribbonPanel, "Dranenix", "Dranenix", sPathDll, "Dranenix.GarmeRen.PanneauDranenix", "Dranenix.png", "Affiche le navigateur Dranenix");
                FiPublicValues.AddPushButton(ribbonPanel, "About", "A propos", sPathDll, "Dranenix.GarmeRen.About", "About.png");

                return Result.Succeeded;
            }
            catch (Exception ex)
            {
                // The exception is logged with a popup (level 1), and Failed is returned. Every
                // step after the one that failed has not run.
                FiPublicValues.myFiLoger.Message(ex, 1);
                return Result.Failed;
            }
            
        }
        void application_ViewActivated(object sender, Autodesk.Revit.UI.Events.ViewActivatedEventArgs e)
        {


            // TestDoc is set before any check, so it is updated even when one of the checks below
            // fails.
            FiPublicValues.TestDoc = e.Document;
            FiPublicValues.myFiLoger.Message("application_ViewActivated en cours..." , 0);

            // The checks run from the application down to the document. Each missing level logs
            // its own error code with a popup and stops the checks at that point.
            _cachedUIApplication = sender as UIApplication;
            if (_cachedUIApplication == null)              
            {
                FiPublicValues.myFiLoger.Message("Erreur 2124g1", 1);
            }
            else
            { 
            
                _cachedApplication = _cachedUIApplication.Application;
                if(_cachedApplication== null)
                {
                    FiPublicValues.myFiLoger.Message("Erreur 212d4g2",1);
                }
                else
                {
                 
                    // ActiveUIDocument can be null, for example when no document is active; that
                    // case logs its own error code.
                    UIDocument uiDocument = _cachedUIApplication.ActiveUIDocument;
                    if(uiDocument== null)
                    {
                        FiPublicValues.myFiLoger.Message("Erreur 212d4g3", 1);
                    }
                    else
                    { 
                    
                        Document doc = uiDocument.Document;
                        if (doc == null)
                        {
                            FiPublicValues.myFiLoger.Message("Erreur 212d4g4", 1);
                        }
                    }
                    


                }
            
            }
           
            



        }

    }
}
