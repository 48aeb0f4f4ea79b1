/*
 * Opens and tracks the application's secondary windows, each owned by a window the caller passes
 * in. Most dialogs are kept one at a time in a static field. The first Show call creates the view,
 * binds a view model from ViewModelLocator and hooks its RequestClose to the window's Close; a
 * Closed handler unhooks it and nulls the field. CustomStatus and the AtLocalVar overload that
 * takes a view model use a bool flag instead, and ShowNuf builds a new untracked window on every
 * call. Both AtLocalVar overloads share one field, so either can find a window the other opened.
 */
using System.Windows;

using nVe.ViewModel;
using nVe.ViewModel.Dialogs;
using nVe.Views.Dialogs;

using VWF;
using zenvoLin.ViewModel;

namespace nVe.Views.Services {
   /// <summary>
   /// 메인 View를 제외한 일반 View를 관리하는 서비스
   /// </summary>
   public static class ViewService {
      private static CustomStatusView CustomStatus;
      private static AtLocalVarView AtLocalVar;
      /// <summary>
      /// ShowCustomStatus sets this to true, and ShowCustomStatus returns at once while it stays
      /// true.
      /// </summary>
      private static bool CustomStatusShown;
      /// <summary>
      /// Only the overload that takes a view model reads or sets this flag; the locator-based
      /// overload looks only at whether AtLocalVar is null.
      /// </summary>
      private static bool AtLocalVarShown;
      /// <summary>
      /// Each of these is null while no such dialog exists; the Closed handler wired when the
      /// dialog is created sets it back to null.
      /// </summary>
      private static DlgAtFindView DlgFind { get; set; }
      private static DlgAtFindResultsView DlgFindResults { get; set; }
      private static DlgTuneView DlgGapTune { get; set; }
      private static DlgIOVarOvrdView DlgIOVarOvrd { get; set; }
      private static DlgErrorSummaryView DlgError { get; set; }
      internal static void CloseCustomStatus() {
         CustomStatus?.Close();
         CustomStatusShown = false;
      }
      internal static void ShowCustomStatus(Window owner, CustomStatusViewModel vm) {
         // Further calls do nothing until CloseCustomStatus or closing the window clears the flag,
         // even if the owner or view model differs.
         if (CustomStatusShown) return;

         CustomStatus = new CustomStatusView();
         CustomStatusShown = true;
         CustomStatus.Closed += (s, e) => CustomStatusShown = false;
         CustomStatus.Owner = owner;
         CustomStatus.DataContext = vm;
         CustomStatus.Show();

      }

      /// <summary>
      /// 헤드 전역 변수 창 보이기
      /// </summary>
      /// <param name="owner"></param>
      internal static void ShowAtLocalVar(Window owner, AtLocalVarViewModel vm) {
         // While the flag is set (until the window closes), later calls are ignored and the first
         // view model stays bound.
         if (AtLocalVarShown) return;

         AtLocalVar = new AtLocalVarView();
         AtLocalVarShown = true;
         AtLocalVar.Closed += (s, e) => { AtLocalVarShown = false; if (ReferenceEquals(AtLocalVar, s)) AtLocalVar = null; };
         AtLocalVar.Owner = owner;
         AtLocalVar.DataContext = vm;
         AtLocalVar.Show();
      }

      /// <summary>
      /// 메시지 Nuf 다이얼로그 
      /// </summary>
      /// <param name="owner"></param>
      /// <param name="level"></param>
      /// <param name="title"></param>
      /// <param name="message"></param>
      /// <param name="sec"></param>
      internal static void ShowNuf(Window owner, EnLogLevel level, string title, string message, double sec) {
         DlgNufMessageViewModel vm =  new DlgNufMessageViewModel(sec) {
             WindowTitle = title,
             Message = message
         };
         // Critical, Error and Exception get the error icon and Warn gets the warning icon. The
         // debug levels, Assert and any other level get the default icon.
         if (level is EnLogLevel.Critical) {
            vm.AlertType = DIALOG_ICON.Error;
         }else if (level is EnLogLevel.Error or EnLogLevel.Exception) {
            vm.AlertType = DIALOG_ICON.Error;
         }else if (level is EnLogLevel.Debug or EnLogLevel.Debug1 or EnLogLevel.Debug2 or EnLogLevel.Debug3 or EnLogLevel.Assert) {
            vm.AlertType = DIALOG_ICON.Default;
         }else if (level is EnLogLevel.Warn) vm.AlertType = DIALOG_ICON.Warn;
         else vm.AlertType = DIALOG_ICON.Default;
         // No field keeps this window, so several messages can be open at once; it closes through
         // the view model's RequestClose or the user.
         DlgNufMessageView alertView = new DlgNufMessageView {
            Owner = owner,
            DataContext = vm
         };
         vm.RequestClose += alertView.Close;
         alertView.Topmost = true;
         alertView.Show();
      }
      
      /// <summary>
      /// 에러 요약 다이얼로그
      /// </summary>
      /// <param name="owner"></param>
      internal static void ShowAtErrorSummary(Window owner) {
         DlgErrorSummaryViewModel vm = ViewModelLocator.DlgErrorSummary;
         if (DlgError == null) {
            DlgError = new DlgErrorSummaryView() {
                Owner = owner,
                DataContext = vm
            };
            vm.RequestClose += DlgError.Close;
            // Removing ((Window)s).Close works because a delegate for the same method on the same
            // instance compares equal to the one added above. Without it, the view model would
            // keep a handler that closes this already closed window.
            DlgError.Closed += (s, e) => { vm.RequestClose -= ((Window)s).Close; DlgError = null; };
         }
         // Unlike the other tracked dialogs, Show runs on every call, not only on creation, and
         // Init runs after Show.
         DlgError.Show();
         vm.Init();
      }
      /// <summary>
      /// 찾기 결과 다이얼로그
      /// </summary>
      /// <param name="owner"></param>
      internal static void ShowAtFindResults(Window owner) {
         DlgAtFindResultsViewModel vm = ViewModelLocator.DlgAtFindResults;
         if (DlgFindResults == null) {
            DlgFindResults = new DlgAtFindResultsView() {
                Owner = owner,
                DataContext = vm
            };
            vm.RequestClose += DlgFindResults.Close;
            DlgFindResults.Closed += (s, e) => { vm.RequestClose -= ((Window)s).Close; DlgFindResults = null; };
            DlgFindResults.Show();
         }

         vm.Init();
         DlgFindResults.Activate();
         DlgFindResults.Visibility = Visibility.Visible;
      }

      internal static void HideAtFindResults() {
         if (DlgFindResults != null) {
            // The window is hidden, not closed, so the field stays set and the next
            // ShowAtFindResults only runs Init and makes it visible again.
            DlgFindResults.Visibility = Visibility.Hidden;

         }
      }

      /// <summary>
      /// Gap 튜닝 다이얼로그
      /// </summary>
      /// <param name="owner"></param>
      internal static void ShowGapTune(Window owner) {
         DlgTuneViewModel vm = ViewModelLocator.DlgTune;
         if (DlgGapTune == null) {
            DlgGapTune = new DlgTuneView() {
                Owner = owner,
                DataContext = vm
            };
            vm.RequestClose += DlgGapTune.Close;
            DlgGapTune.Closed += (s, e) => { vm.RequestClose -= ((Window)s).Close; DlgGapTune = null; };
            DlgGapTune.Show();
         }

         vm.Init();
         DlgGapTune.Activate();
         DlgGapTune.Visibility = Visibility.Visible;
      }

      /// <summary>
      /// IO변수 오버라이딩 다이얼로그
      /// </summary>
      /// <param name="owner"></param>
      internal static void ShowIOVarOvrd(Window owner) {
         DlgIOVarOvrdViewModel vm = ViewModelLocator.DlgIOVarOvrd;
         if (DlgIOVarOvrd == null) {
            DlgIOVarOvrd = new DlgIOVarOvrdView() {
                Owner = owner,
                DataContext = vm
            };
            vm.RequestClose += DlgIOVarOvrd.Close;
            DlgIOVarOvrd.Closed += (s, e) => { vm.RequestClose -= ((Window)s).Close; DlgIOVarOvrd = null; };
            DlgIOVarOvrd.Show();
         }

         vm.Init();
         DlgIOVarOvrd.Activate();
         DlgIOVarOvrd.Visibility = Visibility.Visible;
      }

      /// <summary>
      /// 찾기 다이얼로그
      /// </summary>
      /// <param name="owner"></param>
      internal static void ShowAtFind(Window owner) {
         DlgAtFindViewModel vm = ViewModelLocator.DlgAtFind;
         if (DlgFind == null) {
            DlgFind = new DlgAtFindView() {
                Owner = owner,
                DataContext = vm
            };
            vm.RequestClose += DlgFind.Close;
            DlgFind.Closed += (s, e) => { vm.RequestClose -= ((Window)s).Close; DlgFind = null; };
            DlgFind.Show();
         }

         vm.Init();
         DlgFind.Activate();
         DlgFind.Visibility = Visibility.Visible;
      }

      /// <summary>
      /// 헤드 전역 변수 창 보이기
      /// </summary>
      /// <param name="owner"></param>
      internal static void ShowAtLocalVar(Window owner) {
         AtLocalVarViewModel vm = ViewModelLocator.AtLocalVar;
         // This check also sees a window opened by the flag-based overload. That window is then
         // reused, and Init runs on the locator's view model even though the window's DataContext
         // is the one passed to that overload.
         if (AtLocalVar == null) {
            AtLocalVar = new AtLocalVarView() {
                Owner = owner,
                DataContext = vm
            };
            vm.RequestClose += AtLocalVar.Close;
            // The field is nulled only while it still holds this window. For example, this
            // overload opens window A, and the other overload, whose flag is still false, stores
            // window B in the same field. When A closes, the check fails and AtLocalVar keeps B.
            AtLocalVar.Closed += (s, e) => { vm.RequestClose -= ((Window)s).Close; if (ReferenceEquals(AtLocalVar, s)) AtLocalVar = null; };
            AtLocalVar.Show();
         }

         vm.Init();
         AtLocalVar.Activate();
         AtLocalVar.Visibility = Visibility.Visible;
      }
   }
}
