/*
 * An event-log record kept through the object model: each property reads or writes one column,
 * using the descriptor held by this object's factory, which is the nested Factory.
 * BrataniaSharedManagerObject.LogEvent fills every field and commits the record. The event's date
 * and its time are stored as two separate columns, and CreationDateTime joins them back into one
 * value.
 */
using System;
using Bratania.Shell.Model.Shared;
using Valdera.Kernel.DateTime;
using Valdera.Kernel.Meta;

namespace Bratania.Shell.Bizlog.Main
{
	/// <summary>
	/// An event of the shell's event log.
	/// </summary>
	[Serializable]
	public sealed class BrataniaEventLogObject : BrataniaObject, BrataniaEventLog
	{
		/// <summary>
		/// The constructor is private, so instances come only from Factory.NewInstance. That
		/// factory passes itself, which is why the cast in Model always holds.
		/// </summary>
		private BrataniaEventLogObject(Factory factory, UbiMainManager mainManager)
			: base(factory, mainManager)
		{
		}

		/// <summary>
		/// This gives the property descriptors that every accessor below reads and writes through.
		/// </summary>
		private BrataniaEventLogModel Model
		{
			get { return (BrataniaEventLogModel)GetFactory(); }
		}

		public string SBMId
		{
			get { return StringPropertyValue(Model.SBMIdProperty); }
			set { SetStringPropertyValue(Model.SBMIdProperty, value); }
		}

		public BrataniaEventLogSeverityEnum Severity
		{
			// The value is stored as an enum column and cast back to BrataniaEventLogSeverityEnum
			// on each read.
			get { return (BrataniaEventLogSeverityEnum)EnumPropertyValue(Model.SeverityProperty); }
			set { SetEnumPropertyValue(Model.SeverityProperty, value); }
		}

		public string CodeEvent
		{
			get { return StringPropertyValue(Model.CodeEventProperty); }
			set { SetStringPropertyValue(Model.CodeEventProperty, value); }
		}

		public string ItemIdentification
		{
			get { return StringPropertyValue(Model.ItemIdentificationProperty); }
			set { SetStringPropertyValue(Model.ItemIdentificationProperty, value); }
		}

		public string Service
		{
			get { return StringPropertyValue(Model.ServiceProperty); }
			set { SetStringPropertyValue(Model.ServiceProperty, value); }
		}

		public string Description
		{
			get { return StringPropertyValue(Model.DescriptionProperty); }
			set { SetStringPropertyValue(Model.DescriptionProperty, value); }
		}

		public UbiDate CreationDate
		{
			get { return (UbiDate)GetPropertyValue(Model.CreationDateProperty); }
			set { SetPropertyValue(Model.CreationDateProperty, value); }
		}

		public UbiTime CreationTime
		{
			get { return (UbiTime)GetPropertyValue(Model.CreationTimeProperty); }
			set { SetPropertyValue(Model.CreationTimeProperty, value); }
		}

		public bool IsArchive
		{
			get { return BooleanPropertyValue(Model.IsArchiveProperty); }
			set { SetBooleanPropertyValue(Model.IsArchiveProperty, value); }
		}

		public string SaveFolder
		{
			get { return StringPropertyValue(Model.SaveFolderProperty); }
			set { SetStringPropertyValue(Model.SaveFolderProperty, value); }
		}

		/// <summary>
		/// The date and the time of the event together.
		/// </summary>
		public DateTime CreationDateTime
		{
			get
			{
				// With no date, the result starts from DateTime.MinValue, so only the time of day
				// is left in it.
				DateTime date = CreationDate == null ? DateTime.MinValue : CreationDate.DateTime.Date;
				// The conversion from UbiTime is defined by that type. When it yields no value,
				// the date alone is returned. For example, a date at midnight plus a time of 14:30
				// gives that day at 14:30.
				TimeSpan? time = (TimeSpan?)CreationTime;
				return time.HasValue ? date + time.Value : date;
			}
		}

		[Serializable]
		public sealed class Factory : BrataniaEventLogModel
		{
			/// <summary>
			/// The constructor is internal, so it is BrataniaWorld that builds this factory, under
			/// the class name "BrataniaEventLog".
			/// </summary>
			internal Factory(BrataniaWorld world)
				: base(world, typeof(BrataniaEventLogObject), "BrataniaEventLog")
			{
			}

			public override UbiBaseObject NewInstance(UbiMainManager mainManager)
			{
				return new BrataniaEventLogObject(this, mainManager);
			}
		}
	}
}
