/*
 * Keeps the ordered list of installer pages and switches the root view model's current view
 * between them. The constructor reads the child elements under the XPath a subclass supplies and
 * turns each known element name into a Pages value, leaving some pages out for silent installs
 * while Burn reports NotPresent. SetPage finds the requested page in that list, makes it current,
 * builds its view with the root view model and assigns it to CurrentControl. NextPage and
 * PreviousPage are the neighbours of the current node, and callers pass them back to SetPage to
 * move.
 */
using System;
using System.Windows;
using System.Collections.Generic;

using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using System.Xml;
using System.Xml.Serialization;

using System.Security;
using System.Media;
using LANTARIACustomBootStrapper.ViewModels;
using LANTARIACustomBootStrapper.Views;
using LANTARIACustomBootStrapper.Enums;
using LANTARIAReadinessCheck;
using LANTARIACustomBootStrapper.Classes.Configuration;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.IO;
using LANNEVAN.ProxyUtility;
using Microsoft.Win32;

namespace LANTARIACustomBootStrapper.Classes
{
    public abstract class PageController
    {
        private readonly RootViewModel _rootViewModel;
        /// <summary>
        /// Null before the first SetPage and after moving to a page that is not in the sequence.
        /// </summary>
        private LinkedListNode<Pages> _currentPage;
        /// <summary>
        /// Pages in the order their elements appear in the configuration, built once in the
        /// constructor.
        /// </summary>
        private LinkedList<Pages> _pageSequence;
        private readonly bool _silentInstall;
        protected PageController(RootViewModel rootViewModel)
        {
            _rootViewModel = rootViewModel;
            // Together with the Burn installation state, this flag decides which of the first four
            // page kinds InitializePageSequence keeps.
            _silentInstall = Convert.ToBoolean(WixBootstrapper.SilentInstallation);
            // This calls the abstract GetSequenceBaseNodeName from the base constructor, so an
            // override runs before the subclass constructor body and must not rely on subclass
            // fields.
            InitializePageSequence();
        }
        protected abstract string GetSequenceBaseNodeName();
        public Pages NextPage
        {
            get
            {
                // None when no page is current or the current page is the last one; SetPage then
                // treats None as a page outside the sequence.
                return _currentPage != null && _currentPage.Next != null ? _currentPage.Next.Value : Pages.None;
            }
        }
        public Pages PreviousPage
        {
            get
            {
                // None when no page is current or the current page is the first one.
                return _currentPage != null && _currentPage.Previous != null ? _currentPage.Previous.Value : Pages.None;
            }
        }

        private void InitializePageSequence()
        {
            try
            {
                _rootViewModel.Bootstrapper.Engine.Log(LogLevel.Standard, "PageController.InitializePageSequence()");
                _pageSequence = new LinkedList<Pages>();
                // A path that matches nothing yields null here, and the resulting exception is
                // logged below, leaving the sequence empty.
                var sequence = ConfigurationLoader.GetConfigurationNode(GetSequenceBaseNodeName()).ChildNodes;
                // Nodes with unknown names, including comments, add nothing. A name listed twice
                // is added twice, but Find in SetPage only ever returns the first of them.
                foreach (XmlNode node in sequence)
                {
                    //welcome page
                    if (string.Equals(node.Name, "WelcomePage"))
                    {
                        // The welcome, connectivity, PAK code and update pages are dropped only
                        // when installing silently while the state is NotPresent. In that case the
                        // if falls through, the later name checks all fail, and the node adds
                        // nothing.
                        if (_rootViewModel.BurnInstallationState != BurnInstallationState.NotPresent || !_silentInstall)
                        {
                            _rootViewModel.Bootstrapper.Engine.Log(LogLevel.Standard, "Page: Welcome Page");
                            _pageSequence.AddLast(Pages.WelcomePage);
                            continue;
                        }
                    }

                    //connectivity page
                    if (string.Equals(node.Name, "ConnectivityPage"))
                    {
                        if (_rootViewModel.BurnInstallationState != BurnInstallationState.NotPresent || !_silentInstall)
                        {
                            _pageSequence.AddLast(Pages.ConnectivityPage);
                            continue;
                        }
                    }

                    //check license page
                    if (string.Equals(node.Name, "PAKCodePage"))
                    {
                        if (_rootViewModel.BurnInstallationState != BurnInstallationState.NotPresent || !_silentInstall)
                        {
                            _rootViewModel.Bootstrapper.Engine.Log(LogLevel.Standard, "Page: PAK Code Page");
                            _pageSequence.AddLast(Pages.PAKCodePage);
                            continue;
                        }
                    }

                    //auto update
                    if (string.Equals(node.Name, "UpdatePage"))
                    {
                        if (_rootViewModel.BurnInstallationState != BurnInstallationState.NotPresent || !_silentInstall)
                        {
                            _rootViewModel.Bootstrapper.Engine.Log(LogLevel.Standard, "Page: Update Page");
                            _pageSequence.AddLast(Pages.UpdatePage);
                            continue;
                        }
                    }

                    //feature tree
                    if (string.Equals(node.Name, "ConfigurationPage"))
                    {
                        // Configuration, progress, TV, finish and error pages are added in every
                        // install mode.
                        _rootViewModel.Bootstrapper.Engine.Log(LogLevel.Standard, "Page: Configuration Page");
                        _pageSequence.AddLast(Pages.ConfigurationPage);
                        continue;
                    }

                    //featureinstallationpage
                    if (string.Equals(node.Name, "ProgressPage"))
                    {
                        _rootViewModel.Bootstrapper.Engine.Log(LogLevel.Standard, "Page: Progress Page");
                        // Progress and TV have no continue, but the later checks compare against
                        // other names, so nothing else is added for that node.
                        _pageSequence.AddLast(Pages.ProgressPage);
                    }

                    // team viewer page
                    if (string.Equals(node.Name, "TVPage"))
                    {
                        _rootViewModel.Bootstrapper.Engine.Log(LogLevel.Standard, "Page: TV Page");
                        _pageSequence.AddLast(Pages.TVPage);
                    }

                    if (string.Equals(node.Name, "FinishPage"))
                    {
                        _rootViewModel.Bootstrapper.Engine.Log(LogLevel.Standard, "Page: Finish Page");

                        _pageSequence.AddLast(Pages.FinishPage);
                        continue;
                    }
                    if (string.Equals(node.Name, "FinishErrorPage"))
                    {
                        _rootViewModel.Bootstrapper.Engine.Log(LogLevel.Standard, "Page: Finish Error Page");
                        _pageSequence.AddLast(Pages.FinishErrorPage);
                        continue;
                    }
                }
            }
            catch (Exception e)
            {
                // A failure stops building midway and keeps the pages added so far. An empty
                // sequence then makes SetFirstPage throw, because First is null.
                _rootViewModel.Bootstrapper.Engine.Log(LogLevel.Error, e.ToString());
            }
        }


        /// <summary>
        /// Navigate to first page
        /// </summary>
        public void SetFirstPage()
        {
            _rootViewModel.Bootstrapper.Engine.Log(LogLevel.Standard, "PageController.SetFirstPage()");
            // PageAction.First matters only on the connectivity page, where any action other than
            // Previous runs the connection check.
            SetPage(_pageSequence.First.Value, PageAction.First);
        }

        /// <summary>
        /// navigate to a specific page
        /// </summary>
        public void SetPage(Pages newPage, PageAction ations)
        {
            _rootViewModel.Bootstrapper.Engine.Log(LogLevel.Standard, "PageController.SetPage()");

            // Find returns the first node holding this value, or null when the page is not in the
            // sequence, as with Pages.None.
            var newNode = _pageSequence.Find(newPage);

            // Re-selecting the current page does nothing. So does a first call for a page outside
            // the sequence, since both sides are then null.
            if (newNode == _currentPage)
                return;
 
            // The node is stored before the view is built, so NextPage and PreviousPage in the
            // redirects below are relative to the requested page.
            _currentPage = newNode;

            FrameworkElement control = null;

            #region Welcome Page Action
            if (newPage == Pages.WelcomePage)
            {
                _rootViewModel.Bootstrapper.Engine.Log(LogLevel.Standard, "Initializing WelcomePage");
                control = new WelcomePageView(_rootViewModel);
            }
            #endregion

            #region Connectivity Page Action
            if (newPage == Pages.ConnectivityPage)
            {
                _rootViewModel.Bootstrapper.Engine.Log(LogLevel.Standard, "Initializing ConnectivityPage");

                // Moving back never stops on this page. The call goes on to the page before it, or
                // to None when it is first, which clears the view.
                if (ations == PageAction.Previous)
                {
                    SetPage(PreviousPage, ations);
                    return;
                }
                else
                {
                    _rootViewModel.Bootstrapper.Engine.Log(LogLevel.Standard, "Getting Proxy Settings");

                _rootViewModel.Bootstrapper.Engine.Log(LogLevel.Standard, "Getting Bindings");

                    var binding = BindingHelper.GetWs2007Binding();
                    try
                    {
                        
                        _rootViewModel.Bootstrapper.Engine.Log(LogLevel.Standard, "Checking Lantaria Connection via RC");

                        // When the readiness check reports Success the page is skipped forward, so
                        // the connectivity view appears only when that test fails.
                        if (ReadinessCheckClient.TestLantariaCoreWebServiceConnection(binding) == ReadinessCheckClientErrorCode.Success)
                        {
                            SetPage(NextPage, ations);
                            return;
                        }

                        _rootViewModel.Bootstrapper.Engine.Log(LogLevel.Standard, "Initializing Connectivity page");
                       
                        control = new ConnectivityPageView(_rootViewModel);
                    }
                    catch (Exception e)
                    {
                        // After an exception control stays null, so once cleanup runs the view is
                        // cleared while this page remains current.
                        _rootViewModel.Bootstrapper.Engine.Log(LogLevel.Error, e.ToString());
                    }
                }
            }
            #endregion

            if (newPage == Pages.PAKCodePage)
            {
                _rootViewModel.Bootstrapper.Engine.Log(LogLevel.Standard, "Initializing PAKCode page");
                control = new PAKCodePageView(_rootViewModel);
            }

           

            if (newPage == Pages.UpdatePage)
            {
                _rootViewModel.Bootstrapper.Engine.Log(LogLevel.Standard, "Initializing Updater page");
                control = new UpdatePageView(_rootViewModel);
            }

            if (newPage == Pages.ProgressPage)
            {               
                _rootViewModel.Bootstrapper.Engine.Log(LogLevel.Standard, "Initializing Progress Page");
                control = new ProgressPageView(_rootViewModel);
            }

            if (newPage == Pages.TVPage)
            {
                _rootViewModel.Bootstrapper.Engine.Log(LogLevel.Standard, "Initializing Team Viewer Page");
                control = new TVUpdatePageView(_rootViewModel);
            }
            if (newPage == Pages.FinishPage)
            {
                _rootViewModel.Bootstrapper.Engine.Log(LogLevel.Standard, "Initializing Finish Page");
                control = new FinishPageView(_rootViewModel);
            }
            if (newPage == Pages.FinishErrorPage)
            {
                _rootViewModel.Bootstrapper.Engine.Log(LogLevel.Standard, "Initializing Finish Page");
                control = new FinishErrorPageView(_rootViewModel);
            }
            //cleanup custom reg before the custom browser dialog
            try
            {
                // Each of the two .reg files is deleted only if present. This runs on every page
                // change that gets this far, and a redirected change runs it through its inner
                // call. A delete failure is logged and does not stop the view change.
                if (File.Exists(@"c:\SPXDSClient\Bin\Win7_32.reg"))
                {
                    _rootViewModel.Bootstrapper.Engine.Log(LogLevel.Standard, "Deleted Win7_32.reg from bin folder");
                    File.Delete(@"c:\SPXDSClient\Bin\Win7_32.reg");
                }
                if (File.Exists(@"c:\SPXDSClient\Bin\Win7_64.reg"))
                {
                    _rootViewModel.Bootstrapper.Engine.Log(LogLevel.Standard, "Deleted Win7_64.reg from bin folder");
                    File.Delete(@"c:\SPXDSClient\Bin\Win7_64.reg");
                }
            }
            catch (Exception ex)
            {
                _rootViewModel.Bootstrapper.Engine.Log(LogLevel.Error, ex.ToString());
            }
            // If newPage matched no branch, for example None, control is still null here and the
            // current view is cleared.
            _rootViewModel.CurrentControl = control;
           
        }
    }
}
