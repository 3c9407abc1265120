using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using AudioClips.Desktop.Views.Windows;
using AudioClips.DeskTop.NF.Help;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using HandyControl.Tools.Extension;

namespace AudioClips.DeskTop.NF.ViewModels
{
    /// <summary>
    /// A dialog that runs one file through ffmpeg into the file's folder, never overwriting: when
    /// song.mp3 exists, song(1).mp3 is written, then song(2).mp3, and so on.
    /// </summary>
    public abstract class ExtractionViewModel : ViewModelBase, IDialogResultable<object>
    {
        private string filePath;
        public string FilePath
        {
            get => filePath;
            set => Set(ref filePath, value);
        }

        /// <summary>
        /// Where the last extraction wrote to.
        /// </summary>
        public string TargetPath { get; private set; }

        public object Result { get; set; }

        public Action CloseAction { get; set; }

        public RelayCommand ExtractCommand { get; }

        public RelayCommand CloseCommand { get; }

        protected ExtractionViewModel()
        {
            ExtractCommand = new RelayCommand(Extract);
            CloseCommand = new RelayCommand(() => CloseAction?.Invoke());
        }

        /// <summary>
        /// The extension of the file written, with its dot.
        /// </summary>
        protected abstract string TargetExtension { get; }

        /// <summary>
        /// The ffmpeg options between the input and the output.
        /// </summary>
        protected abstract string Options { get; }

        /// <summary>
        /// Runs ffmpeg; answers whether the file was written.
        /// </summary>
        public Task<bool> ExtractAsync()
        {
            return Task.Run(() =>
            {
                string folder = Path.GetDirectoryName(FilePath), name = Path.GetFileNameWithoutExtension(FilePath);
                TargetPath = Path.Combine(folder, name + TargetExtension);
                for (int n = 1; File.Exists(TargetPath); n++)
                {
                    TargetPath = Path.Combine(folder, $"{name}({n}){TargetExtension}");
                }
                return RunProcess.RunFFmpegProcess($"-i \"{FilePath}\" {Options} \"{TargetPath}\"", TargetPath);
            });
        }

        /// <summary>
        /// On success a user who is not VIP spends a free use, and the folder is offered.
        /// </summary>
        private async void Extract()
        {
            if (await ExtractAsync())
            {
                if (!SimpleIoc.Default.GetInstance<MainWindowViewModel>().IsVIP)
                {
                    ConfigViewModel.Instance.UsedCount++;
                }
                new MsgWindow(Application.Current.FindResource("Extraction_Success")?.ToString() ?? "", TargetPath) { Owner = Application.Current.MainWindow }.ShowDialog();
            }
            else
            {
                new MsgWindow(Application.Current.FindResource("Extraction_Faild")?.ToString() ?? "") { Owner = Application.Current.MainWindow }.ShowDialog();
            }
        }
    }
}
