/*
 * Turns a fillable form's XML template and PDF into editable field view models and caches both the
 * PDF and the user's entries on the device. Each typed field view model converts its control value
 * into the text or date it writes back to the form field. FillableFormViewModel loads the PDF from
 * the cache, or downloads it, when RefreshCommand runs. It then builds fields prefilled from
 * account details and the saved profile, and later writes entries back to the profile and to the
 * filled PDF.
 */
using ObvoRio.Infrastructure;
using ObvoRio.ViewModels;
using QRUtilities.Extensions;
using Taltevo.CommonTypes;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Input;
using Utilities;

namespace QRModels.ViewModels
{
    public class FormFieldViewModel : InfoViewModel<SPForm.FormField,FormFieldViewModel>
    {
		public Action<string> OnError { get; set; } = (error) => { };

		public FormFieldViewModel(SPForm.FormField model) : base(model)
		{
			
		}
		public FormFieldViewModel() : base(null)
        {
		}

		private object _value;
		public object Value 
		{ 
			get { return _value;}
			// Writes into the form field first and then raises the change, so the model already
			// holds the value when listeners react.
			set 
			{
				Model.SetValue(value);
				SetProperty(ref _value, value);
			}
		}
	}

	public class TextFormFieldViewModel : FormFieldViewModel
	{
		public TextFormFieldViewModel(SPForm.FormField model) : base(model)
		{
			
		}
	}
	public class DropdownFormFieldViewModel : FormFieldViewModel
	{
		public DropdownFormFieldViewModel(SPForm.FormField model) : base(model)
		{
			
		}
	}
	public class NumericFormFieldViewModel : FormFieldViewModel
	{
		public NumericFormFieldViewModel(SPForm.FormField model) : base(model)
		{
			
		}

		private double _num;
		public double NumValue
		{
			get { return _num; }
			set 
			{
				SetProperty(ref _num, value);
				// Stored as text with at most two decimals, e.g. 3.14159 becomes "3.14" and 2.0
				// becomes "2".
				Value = _num.ToString("0.##");
			}
		}

		public bool IsInteger
		{
			get { return Model.IsInteger; }
		}
		public bool IsPercent
		{
			get { return Model.IsPercent; }
		}

		public double Minimum
		{
			get
			{
				if (!string.IsNullOrEmpty(Model.MinValue?.ToString()))
				{
					return Convert.ToDouble(Model.MinValue); 
				}
				return 0;
			}
		}
		public double Maximum
		{
			get
			{
				if (!string.IsNullOrEmpty(Model.MaxValue?.ToString()))
				{
					// Percent fields are capped at 100 whatever MaxValue says; other fields
					// without a MaxValue are bounded only by double.MaxValue.
					return IsPercent ? 100 : Convert.ToDouble(Model.MaxValue);
				}
				return IsPercent ? 100 : double.MaxValue;
			}
		}
	}

	public class BooleanFormFieldViewModel : FormFieldViewModel
	{
		public BooleanFormFieldViewModel(SPForm.FormField model) : base(model)
		{
		}

		private bool _Checked;
		public bool Checked
		{
			get
			{
				return _Checked;
			}
			set
			{
				SetProperty(ref _Checked, value);
				// The form field receives the text "true" or "false", not a bool.
				Value = (value) ? "true" : "false";
			}
		}
	}

	public class DateFormFieldViewModel : FormFieldViewModel
	{
		public DateFormFieldViewModel(SPForm.FormField model) : base(model)
		{
		}

		/// <summary>
		/// Defaults to today at midnight local time, but nothing reaches the form field until Date
		/// is set.
		/// </summary>
		private DateTime _date = DateTime.Now.Date;
		public DateTime Date
		{
			get
			{
				return _date;
			}
			set
			{
				SetProperty(ref _date, value);
				// Unlike the other typed fields, this passes the DateTime itself rather than text.
				Value = value;
			}
		}
	}

	public class FillableFormViewModel : InfoViewModel<Taltevo.CommonTypes.Types.FillableForm, FillableFormViewModel>
    {
		public Action<FillableFormViewModel> OnInitialized { get; set; }
		public ICommand RefreshCommand { get; set; }
		private IFormDestination Destination { get; set; }

		/// <summary>
		/// The key form{ID} holds the UpdatedUTC ticks recorded at the last download. A differing
		/// value or a null UpdatedUTC counts as an update, and no stored key gives false.
		/// Non-numeric data throws, and RefreshCommand's handler logs it.
		/// </summary>
		private bool UpdateAvailable()
		{
			string data = Plugins.Storage.GetData($"form{Model.ID}");
			if (data != null)
			{
				long tickVal = Convert.ToInt64(data);
				if (tickVal != Model.UpdatedUTC?.Ticks)
				{
					return true;
				}
			}
			return false;
		}

		private SPForm _form;
		public SPForm Form
        {
            get
            {
				return _form;
            }
            set
            {
				SetProperty(ref _form, value);
            }
        }

        public System.Collections.ObjectModel.ObservableCollection<FormFieldViewModel> Fields { get; set; } = new System.Collections.ObjectModel.ObservableCollection<FormFieldViewModel>();

        public IDictionary<string, string> ProfileValues { get; set; } = new Dictionary<string, string>();

		/// <summary>
		/// Account details fill fields with these names each time the form is built; saved profile
		/// values are applied afterwards and take precedence when they are non-empty.
		/// </summary>
		private Dictionary<string, Func<string>> ContextProfile = new Dictionary<string, Func<string>>
		{
			["emp.name"] = () => SessionManager.Instance.AccountInfo.Name,
			["emp.address"] = () => SessionManager.Instance.AccountInfo.DefaultAddress?.ToMultiLine(),
			["emp.email"] = () => SessionManager.Instance.AccountInfo.EmailAddress,
			["emp.mobile"] = () => SessionManager.Instance.AccountInfo.Mobile,
		};

        public FillableFormViewModel(Taltevo.CommonTypes.Types.FillableForm model) : base(model)
		{
			IsBusy = true;
			ReadProfile();
			// Loading happens only when this command runs. It downloads when nothing is cached or
			// the form has changed, and otherwise builds from the cached file. Either path clears
			// IsBusy and raises OnInitialized, and any exception is logged with IsBusy cleared.
			RefreshCommand = new QRDelegateCommand(async (o) =>
			{
				try
				{
					var tokenSource = new System.Threading.CancellationTokenSource();
					var httpClient = new System.Net.Http.HttpClient();
					var outStream = new System.IO.MemoryStream();
					using (var stream = GetStoredStream())
					{
						if (stream == null || UpdateAvailable())
						{
							this.Logger.Info("Downloading form " + model.PdfUrl);
							await HttpExtensions.DownloadStream(httpClient, model.PdfUrl, outStream,
								(percent) =>
								{
								},
								(total) =>
								{
									// Saving, parsing and OnInitialized all happen in this
									// completion callback, which is why the method returns right
									// after the download.
									OnDownloadCompleted(outStream);
								}, tokenSource.Token);
							return;
						}
						else
						{
							stream.Seek(0, System.IO.SeekOrigin.Begin);
							CreateForm(stream);
							IsBusy = false;
							if (OnInitialized != null)
							{
								OnInitialized(this);
							}
						}
					}

				}
				catch (Exception e)
				{
					Logger.Error(e, e.Message);
					IsBusy = false;
				}
			});
		}

		public FillableFormViewModel() : base(null)
		{
		}

		private void ReadProfile()
		{
			var data = Plugins.Storage.GetData($"profile");
			if (data != null)
			{
				ProfileValues = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(data);
			}
		}

		public void WriteProfile()
		{
			// Only editable fields with a non-empty value update the profile, so clearing a field
			// keeps its earlier saved value.
			foreach (FormFieldViewModel f in Fields.Where(f => !f.Model.IsReadOnly))
			{
				string val = f.Value?.ToString();
				if (!string.IsNullOrEmpty(val))
				{
					ProfileValues[f.Model.Name] = val;
					QR.Instance.Logger.Debug("Write Profile : " + f.Model.Name + ", " + ProfileValues[f.Model.Name]);
				}
			}
			Plugins.Storage.SetData($"profile", Newtonsoft.Json.JsonConvert.SerializeObject(ProfileValues));
		}


		private void CreateForm(System.IO.Stream stream)
		{
			stream.Seek(0, System.IO.SeekOrigin.Begin);
			Destination = new QRMobile.Helpers.SPFormPDFDestination(stream);
			Form = new SPForm(Model.XmlTemplate, Destination);
			Fields.Clear();
			foreach (FormFieldViewModel f in Form.Fields.Select(f => GetField(f)))
			{
				if (ContextProfile.ContainsKey(f.Model.Name))
				{
					f.Model.SetValue(ContextProfile[f.Model.Name].Invoke());
				}
				if (ProfileValues.ContainsKey(f.Model.Name))
				{
					QR.Instance.Logger.Debug("Read Profile : " + f.Model.Name + ", " + ProfileValues[f.Model.Name]);
					try
					{
						if (!string.IsNullOrEmpty(ProfileValues[f.Model.Name]?.ToString()))
						{
							// A profile value that fails conversion is logged, and the field keeps
							// whatever it already held.
							var varVal = f.Model.Convert(ProfileValues[f.Model.Name]?.ToString());
							f.Model.SetValue(varVal);
						}
					}
					catch (Exception e)
					{
						Logger.Error(e,e.Message);
					}
				}
				Fields.Add(f);
			}
		}

		private Stream GetStoredStream()
		{
			
			var savedPath = Plugins.FilePathProvider.GetTempPath($"form{Model.ID}.pdf");
			if (System.IO.File.Exists(savedPath))
			{
				// Reads the whole file into memory so no file handle stays open; returns null when
				// nothing is cached.
				return new System.IO.MemoryStream(System.IO.File.ReadAllBytes(savedPath));
			}
			return null;
		}

		private void OnDownloadCompleted(Stream outStream)
		{
			// The download leaves the position at the end, so the stream is rewound before being
			// copied to form{ID}.pdf. The timestamp stored next is UpdatedUTC's ticks, or 0 when
			// it is null, for UpdateAvailable to compare later.
			outStream.Seek(0, System.IO.SeekOrigin.Begin);
			// Save stream to file
			using(System.IO.FileStream fs = new System.IO.FileStream(Plugins.FilePathProvider.GetTempPath($"form{Model.ID}.pdf"), System.IO.FileMode.Create))
			{
				outStream.CopyTo(fs);
			}
			// Set Timestamp to key-value storage
			Plugins.Storage.SetData($"form{Model.ID}", Model.UpdatedUTC.GetValueOrDefault().Ticks.ToString());
			CreateForm(outStream);
			IsBusy = false;
			OnInitialized?.Invoke(this);
		}

		private FormFieldViewModel GetField(SPForm.FormField field)
		{
			// Decimal and Percent share the numeric view model; every other field type gets a text
			// field.
			switch (field.FieldType)
			{
				case SPForm.FieldType.Boolean:
					return new BooleanFormFieldViewModel(field);
				case SPForm.FieldType.Decimal:
					return new NumericFormFieldViewModel(field);
				case SPForm.FieldType.DateAndTimeValue:
					return new DateFormFieldViewModel(field);
				case SPForm.FieldType.Percent:
					return new NumericFormFieldViewModel(field);
				default:
					return new TextFormFieldViewModel(field);
			}
		}

		public byte[] SaveFormData()
		{
			// Builds a fresh destination from the cached PDF, so the current field values are
			// written into the stored file's contents and returned as bytes.
			using (var stream = GetStoredStream())
			{
				Destination = new QRMobile.Helpers.SPFormPDFDestination(stream);
				return Form.SaveToDestination(Destination);
			}
		}

		public void Refresh()
		{
			using (var stream = GetStoredStream())
			{
				Destination = new QRMobile.Helpers.SPFormPDFDestination(stream);
			}
		}
	}
}
