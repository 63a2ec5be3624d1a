/*
 * Form for a new project's name, communication password and one of five frequency choices. Every
 * edit re-runs the readiness check, and the owner is told only when readiness flips, which drives
 * the next-step button. SaveProject copies the form into RfProjectManager.Project.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Alrator.JALVOMEX.Core;
using Alrator.JALVOMEX.Core.Utils;

namespace Alrator.JALVOMEX.Wizard.Lite.Pages.NewProject.BaseSetup;

public partial class BaseSetupPage
{
    private bool _isReady;
        
    private Action<bool> _onReady;

    public BaseSetupPage(Action<bool> onReady)
    {
        InitializeComponent();

        _onReady = onReady;
    }

    public void Init()
    {
        // Clears the dongle manager's scan state before the form is reset for a new project.
        DongleManager.GetInstance().CleanScan();

        ProjectNameTextBox.Text = "";
        CommunicationPasswordTextBox.Text = "";
    }

    public void SaveProject()
    {
        RfProjectManager.Project.Name = ProjectNameTextBox.Text;
        RfProjectManager.Project.Password = CommunicationPasswordTextBox.Text;

        // Radio buttons map in order to frequency indexes 0 to 4; for example, Radio3 stores 2.
        // With none checked the frequency is left unchanged, a state IsReady keeps the button from
        // allowing.
        if (IsSelected(Radio1))
        {
            RfProjectManager.Project.Frequency = 0;
        }
        else if (IsSelected(Radio2))
        {
            RfProjectManager.Project.Frequency = 1;
        }
        else if (IsSelected(Radio3))
        {
            RfProjectManager.Project.Frequency = 2;
        }
        else if (IsSelected(Radio4))
        {
            RfProjectManager.Project.Frequency = 3;
        }
        else if (IsSelected(Radio5))
        {
            RfProjectManager.Project.Frequency = 4;
        }
    }

    private void ProjectNameTextBox_OnTextChanged(object sender, TextChangedEventArgs e)
    {
        CheckReadyFlag();
    }

    private void CommunicationPasswordTextBox_OnTextChanged(object sender, TextChangedEventArgs e)
    {
        CheckReadyFlag();
    }

    private void Radio_Checked(object sender, RoutedEventArgs e)
    {
        CheckReadyFlag();
    }

    private static bool IsSelected(ToggleButton radio)
    {
        return radio.IsChecked.GetValueOrDefault();
    }

    private void CheckReadyFlag()
    {
        var isReady = IsReady();
        // _isReady starts false, so the owner is first called when the form first becomes
        // complete. Edits that keep the same state send nothing.
        if (isReady != _isReady)
        {
            _onReady(isReady);
        }
        _isReady = isReady;
    }

    /// <summary>
    /// Ready means a non-empty name, a non-empty password and at least one frequency checked.
    /// </summary>
    private bool IsReady()
    {
        var isReady = true;

        if (string.IsNullOrEmpty(ProjectNameTextBox.Text))
        {
            isReady = false;
        }
        else if (string.IsNullOrEmpty(CommunicationPasswordTextBox.Text))
        {
            isReady = false;
        }
        else if (IsSelected(Radio1) == false
                 && IsSelected(Radio2) == false
                 && IsSelected(Radio3) == false
                 && IsSelected(Radio4) == false
                 && IsSelected(Radio5) == false)
        {
            isReady = false;
        }

        return isReady;
    }
}
