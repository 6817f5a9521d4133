/*
 * Runs a modal dialog that edits a search condition: three keyword fields with saved histories,
 * and a checkbox tree of categories that background threads fetch on demand and that is cached in
 * a file. The constructor works on a copy of the given setting, so Cancel leaves the caller's
 * object untouched, while OK checks the copy and GetResult hands it back. Expanding a node starts
 * a single fetch. The hidden refresh button, shown by a right double-click, starts a chain in
 * which each thread's completion in endSoapThread starts the next relative under the same root.
 * Closing cancels the threads before the category tree is written back.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;


namespace Thimphu
{
	//
	//	@brief	検索条件設定フォーム
	//
	public class SearchSettingForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Registry used for settings, histories and window position; releaseResources disposes it
		/// if it is IDisposable, so the form takes ownership of the object passed in.
		/// </summary>
		protected CMyRegistry	m_pRegistry			= null;
		protected string		m_strCategoryFolder	= "";

		/// <summary>
		/// Working copy of the search condition, edited by the tree checks and by OK. It is
		/// disposed and set to null in releaseResources, so GetResult must be called before the
		/// form is disposed.
		/// </summary>
		protected CSearchSetting	m_pSearchSetting	= null;

		protected	CTreeBuilder	m_pTreeBuilder		= null;

		protected CHistoryComboBox	m_pCmbKeywordsAnd	= null;
		protected CHistoryComboBox	m_pCmbKeywordsOr	= null;
		protected CHistoryComboBox	m_pCmbKeywordsNot	= null;

		protected	CYahooThreadManager m_pThreads		= null;
		/// <summary>
		/// Root category ids of running chained fetches. myOnRefreshCategory refuses a new root
		/// while any id is present, so it holds at most one entry.
		/// </summary>
		protected readonly List<int> m_aryRefreshCategories = new List<int>();

		//
		//	@brief	コンストラクタ
		//
		public SearchSettingForm( CMyRegistry pRegistry, CSearchSetting pSearchSetting )
		{
			m_pRegistry = pRegistry;

			bool bSucceeded = false;
			try
			{
				// 検索条件
				CSearchSetting pNow = new CSearchSetting();
				// The field is assigned before CopyTo, so the copy is reachable for disposal even
				// if later steps fail.
				m_pSearchSetting = pNow;
				if ( null != pSearchSetting )
				{
					pSearchSetting.CopyTo(pNow);
				}

				// 保存場所設定
				string strFolder = m_pRegistry.GetProfileString( "MainSetting", "CategoryDataFolder", "" );
				m_strCategoryFolder = strFolder;
				// An empty registry value falls back to the user's Personal (My Documents) folder.
				if ( null == strFolder || 0 == m_strCategoryFolder.Length )
				{
					m_strCategoryFolder = System.Environment.GetFolderPath( System.Environment.SpecialFolder.Personal );
				}

				// 初期化
				InitializeComponent();

				//カテゴリ情報作成
				m_pTreeBuilder = new CTreeBuilder( m_treeCategory, m_chkCategoryDetail, m_pRegistry );

				// コンボボックス
				m_pCmbKeywordsAnd = new CHistoryComboBox( m_comboBoxKeywordsAnd, m_pRegistry, "KeywordsAnd", 30, false );
				m_pCmbKeywordsOr = new CHistoryComboBox( m_comboBoxKeywordsOr, m_pRegistry, "KeywordsOr", 30, false );
				m_pCmbKeywordsNot = new CHistoryComboBox( m_comboBoxKeywordsNot, m_pRegistry, "KeywordsNot", 30, false );

				// スレッド管理マネージャ作成
				m_pThreads = new CYahooThreadManager();
				m_pThreads.SetOnProgressChangedHandler( new ProgressChangedEventHandler( onProgressChanged ) );
				m_pThreads.SetOnRunWorkerComplateHandler( new RunWorkerCompletedEventHandler( onRunWorkerComplete ) );

				//ツリーが展開された時のイベントを設定する
				m_treeCategory.BeforeExpand += new TreeViewCancelEventHandler( treeViewBeforeExpandHandler );
				//ノードのチェックボックスがクリックされた時のイベントを設定する
				m_treeCategory.AfterCheck += new TreeViewEventHandler( treeViewAfterCheckHandler );

				//右ダブルクリックでカテゴリ連続取得ボタン表示・非表示
				this.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler( myOnMouseDoubleClick );

				// Only reached when every step succeeded; otherwise the finally block disposes the
				// base form and the exception still propagates.
				bSucceeded = true;
			}
			finally
			{
				if ( !bSucceeded )
				{
					base.Dispose( true );
				}
			}
		}

		//
		//	@brief	破棄処理
		//
		protected override void Dispose( bool disposing )
		{
			if ( disposing )
			{
				// The finally block makes base disposal happen even when releasing a member
				// throws.
				try
				{
					releaseResources();
				}
				finally
				{
					base.Dispose( true );
				}
			}
			else
			{
				base.Dispose( false );
			}
		}

		//
		//	@brief	デストラクタ
		//
		private void releaseResources()
		{
			if ( null != components )
			{
				components.Dispose();
			}

			{
				IDisposable p = m_pRegistry as IDisposable;
				if ( null != p )
				{
					p.Dispose();
				}
			}
			m_pRegistry = null;

			m_strCategoryFolder = null;

			{
				if ( null != m_pSearchSetting )
				{
					m_pSearchSetting.Dispose();
				}
			}
			m_pSearchSetting = null;

			{
				IDisposable p = m_pTreeBuilder as IDisposable;
				if ( null != p )
				{
					p.Dispose();
				}
			}
			m_pTreeBuilder = null;

			{
				if ( null != m_pThreads )
				{
					m_pThreads.Dispose();
				}
			}
			m_pThreads = null;

			{
				IDisposable p = m_pCmbKeywordsAnd as IDisposable;
				if ( null != p )
				{
					p.Dispose();
				}
			}
			m_pCmbKeywordsAnd = null;
			{
				IDisposable p = m_pCmbKeywordsOr as IDisposable;
				if ( null != p )
				{
					p.Dispose();
				}
			}
			m_pCmbKeywordsOr = null;
			{
				IDisposable p = m_pCmbKeywordsNot as IDisposable;
				if ( null != p )
				{
					p.Dispose();
				}
			}
			m_pCmbKeywordsNot = null;

			// Clearing the list leaves a field that is still usable, because it is readonly and
			// not nulled like the others.
			m_aryRefreshCategories.Clear();
		}

		//
		//	@brief	IDEで生成したコード
		//
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( SearchSettingForm ) );
			this.m_treeCategory = new System.Windows.Forms.TreeView();
			this.m_buttonCatFolder = new System.Windows.Forms.Button();
			this.m_label2 = new System.Windows.Forms.Label();
			this.m_comboBoxKeywordsAnd = new System.Windows.Forms.ComboBox();
			this.m_label3 = new System.Windows.Forms.Label();
			this.m_comboBoxKeywordsOr = new System.Windows.Forms.ComboBox();
			this.m_label4 = new System.Windows.Forms.Label();
			this.m_comboBoxKeywordsNot = new System.Windows.Forms.ComboBox();
			this.m_buttonOk = new System.Windows.Forms.Button();
			this.m_buttonCancel = new System.Windows.Forms.Button();
			this.m_edtCategories = new System.Windows.Forms.TextBox();
			this.m_edtCategoryFoler = new System.Windows.Forms.TextBox();
			this.m_buttonRefreshCategory = new System.Windows.Forms.Button();
			this.m_buttonStopComm = new System.Windows.Forms.Button();
			this.m_buttonResetCategory = new System.Windows.Forms.Button();
			this.m_chkCategoryDetail = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// m_treeCategory
			// 
			this.m_treeCategory.Anchor = ( ( System.Windows.Forms.AnchorStyles )
				( ( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom )
        | System.Windows.Forms.AnchorStyles.Left )
        | System.Windows.Forms.AnchorStyles.Right ) ) );
			this.m_treeCategory.CheckBoxes = true;
			this.m_treeCategory.FullRowSelect = true;
			this.m_treeCategory.HideSelection = false;
			this.m_treeCategory.Location = new System.Drawing.Point( 14, 37 );
			this.m_treeCategory.Name = "m_treeCategory";
			this.m_treeCategory.Size = new System.Drawing.Size( 183, 218 );
			this.m_treeCategory.TabIndex = 0;
			// 
			// m_buttonCatFolder
			// 
			this.m_buttonCatFolder.Anchor = ( ( System.Windows.Forms.AnchorStyles )
				( ( System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left ) ) );
			this.m_buttonCatFolder.Location = new System.Drawing.Point( 14, 268 );
			this.m_buttonCatFolder.Name = "m_buttonCatFolder";
			this.m_buttonCatFolder.Size = new System.Drawing.Size( 153, 23 );
			this.m_buttonCatFolder.TabIndex = 12;
			this.m_buttonCatFolder.Text = "カテゴリ情報の保存場所...";
			this.m_buttonCatFolder.UseVisualStyleBackColor = true;
			this.m_buttonCatFolder.Click += new System.EventHandler( this.buttonCatFolder_Click );
			// 
			// m_comboBoxKeywordsAnd
			// 
			this.m_comboBoxKeywordsAnd.Anchor = ( ( System.Windows.Forms.AnchorStyles )
				( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right ) ) );
			this.m_comboBoxKeywordsAnd.FormattingEnabled = true;
			this.m_comboBoxKeywordsAnd.Location = new System.Drawing.Point( 205, 52 );
			this.m_comboBoxKeywordsAnd.Name = "m_comboBoxKeywordsAnd";
			this.m_comboBoxKeywordsAnd.Size = new System.Drawing.Size( 258, 20 );
			this.m_comboBoxKeywordsAnd.TabIndex = 2;
			// 
			// m_label2
			// 
			this.m_label2.Anchor = ( ( System.Windows.Forms.AnchorStyles )
				( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right ) ) );
			this.m_label2.AutoSize = true;
			this.m_label2.Location = new System.Drawing.Point( 203, 37 );
			this.m_label2.Name = "m_label2";
			this.m_label2.Size = new System.Drawing.Size( 108, 12 );
			this.m_label2.TabIndex = 1;
			this.m_label2.Text = "「全て含む」キーワード";
			// 
			// m_label3
			// 
			this.m_label3.Anchor = ( ( System.Windows.Forms.AnchorStyles )
				( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right ) ) );
			this.m_label3.AutoSize = true;
			this.m_label3.Location = new System.Drawing.Point( 203, 77 );
			this.m_label3.Name = "m_label3";
			this.m_label3.Size = new System.Drawing.Size( 128, 12 );
			this.m_label3.TabIndex = 3;
			this.m_label3.Text = "「いずれか含む」キーワード";
			// 
			// m_comboBoxKeywordsOr
			// 
			this.m_comboBoxKeywordsOr.Anchor = ( ( System.Windows.Forms.AnchorStyles )
				( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right ) ) );
			this.m_comboBoxKeywordsOr.FormattingEnabled = true;
			this.m_comboBoxKeywordsOr.Location = new System.Drawing.Point( 205, 92 );
			this.m_comboBoxKeywordsOr.Name = "m_comboBoxKeywordsOr";
			this.m_comboBoxKeywordsOr.Size = new System.Drawing.Size( 258, 20 );
			this.m_comboBoxKeywordsOr.TabIndex = 4;
			// 
			// m_label4
			// 
			this.m_label4.Anchor = ( ( System.Windows.Forms.AnchorStyles )
				( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right ) ) );
			this.m_label4.AutoSize = true;
			this.m_label4.Location = new System.Drawing.Point( 203, 120 );
			this.m_label4.Name = "m_label4";
			this.m_label4.Size = new System.Drawing.Size( 106, 12 );
			this.m_label4.TabIndex = 5;
			this.m_label4.Text = "「含まない」キーワード";
			// 
			// m_comboBoxKeywordsNot
			// 
			this.m_comboBoxKeywordsNot.Anchor = ( ( System.Windows.Forms.AnchorStyles )
				( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right ) ) );
			this.m_comboBoxKeywordsNot.FormattingEnabled = true;
			this.m_comboBoxKeywordsNot.Location = new System.Drawing.Point( 205, 135 );
			this.m_comboBoxKeywordsNot.Name = "m_comboBoxKeywordsNot";
			this.m_comboBoxKeywordsNot.Size = new System.Drawing.Size( 258, 20 );
			this.m_comboBoxKeywordsNot.TabIndex = 6;
			// 
			// m_buttonOk
			// 
			this.m_buttonOk.Anchor = ( ( System.Windows.Forms.AnchorStyles )
				( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right ) ) );
			this.m_buttonOk.Location = new System.Drawing.Point( 294, 167 );
			this.m_buttonOk.Name = "m_buttonOk";
			this.m_buttonOk.Size = new System.Drawing.Size( 80, 23 );
			this.m_buttonOk.TabIndex = 7;
			this.m_buttonOk.Text = "OK";
			this.m_buttonOk.UseVisualStyleBackColor = true;
			this.m_buttonOk.Click += new System.EventHandler( this.buttonOk_Click );
			// 
			// m_buttonCancel
			// 
			this.m_buttonCancel.Anchor = ( ( System.Windows.Forms.AnchorStyles )
				( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right ) ) );
			this.m_buttonCancel.Location = new System.Drawing.Point( 383, 167 );
			this.m_buttonCancel.Name = "m_buttonCancel";
			this.m_buttonCancel.Size = new System.Drawing.Size( 80, 23 );
			this.m_buttonCancel.TabIndex = 8;
			this.m_buttonCancel.Text = "キャンセル";
			this.m_buttonCancel.UseVisualStyleBackColor = true;
			this.m_buttonCancel.Click += new System.EventHandler( this.buttonCancel_Click );
			// 
			// m_edtCategories
			// 
			this.m_edtCategories.Anchor = ( ( System.Windows.Forms.AnchorStyles )
				( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left )
        | System.Windows.Forms.AnchorStyles.Right ) ) );
			this.m_edtCategories.Location = new System.Drawing.Point( 14, 12 );
			this.m_edtCategories.Name = "m_edtCategories";
			this.m_edtCategories.ReadOnly = true;
			this.m_edtCategories.Size = new System.Drawing.Size( 449, 19 );
			this.m_edtCategories.TabIndex = 14;
			// 
			// m_edtCategoryFoler
			// 
			this.m_edtCategoryFoler.Anchor = ( ( System.Windows.Forms.AnchorStyles )
				( ( ( System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left )
        | System.Windows.Forms.AnchorStyles.Right ) ) );
			this.m_edtCategoryFoler.Location = new System.Drawing.Point( 173, 270 );
			this.m_edtCategoryFoler.Name = "m_edtCategoryFoler";
			this.m_edtCategoryFoler.ReadOnly = true;
			this.m_edtCategoryFoler.Size = new System.Drawing.Size( 290, 19 );
			this.m_edtCategoryFoler.TabIndex = 13;
			// 
			// m_buttonRefreshCategory
			// 
			this.m_buttonRefreshCategory.Anchor = ( ( System.Windows.Forms.AnchorStyles )
				( ( System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right ) ) );
			this.m_buttonRefreshCategory.Location = new System.Drawing.Point( 294, 203 );
			this.m_buttonRefreshCategory.Name = "m_buttonRefreshCategory";
			this.m_buttonRefreshCategory.Size = new System.Drawing.Size( 169, 23 );
			this.m_buttonRefreshCategory.TabIndex = 9;
			this.m_buttonRefreshCategory.Text = "カテゴリ連続取得";
			this.m_buttonRefreshCategory.UseVisualStyleBackColor = true;
			this.m_buttonRefreshCategory.Click += new System.EventHandler( this.buttonRefreshCategory_Click );
			// 
			// m_buttonStopComm
			// 
			this.m_buttonStopComm.Anchor = ( ( System.Windows.Forms.AnchorStyles )
				( ( System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right ) ) );
			this.m_buttonStopComm.Location = new System.Drawing.Point( 294, 232 );
			this.m_buttonStopComm.Name = "m_buttonStopComm";
			this.m_buttonStopComm.Size = new System.Drawing.Size( 80, 23 );
			this.m_buttonStopComm.TabIndex = 10;
			this.m_buttonStopComm.Text = "通信中止";
			this.m_buttonStopComm.UseVisualStyleBackColor = true;
			this.m_buttonStopComm.Click += new System.EventHandler( this.buttonStopComm_Click );
			// 
			// m_buttonResetCategory
			// 
			this.m_buttonResetCategory.Anchor = ( ( System.Windows.Forms.AnchorStyles )
				( ( System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right ) ) );
			this.m_buttonResetCategory.Location = new System.Drawing.Point( 383, 232 );
			this.m_buttonResetCategory.Name = "m_buttonResetCategory";
			this.m_buttonResetCategory.Size = new System.Drawing.Size( 80, 23 );
			this.m_buttonResetCategory.TabIndex = 11;
			this.m_buttonResetCategory.Text = "カテゴリ削除";
			this.m_buttonResetCategory.UseVisualStyleBackColor = true;
			this.m_buttonResetCategory.Click += new System.EventHandler( this.buttonResetCategory_Click );
			// 
			// m_chkCategoryDetail
			// 
			this.m_chkCategoryDetail.Anchor = ( ( System.Windows.Forms.AnchorStyles )
				( ( System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right ) ) );
			this.m_chkCategoryDetail.AutoSize = true;
			this.m_chkCategoryDetail.Location = new System.Drawing.Point( 205, 239 );
			this.m_chkCategoryDetail.Name = "m_chkCategoryDetail";
			this.m_chkCategoryDetail.Size = new System.Drawing.Size( 72, 16 );
			this.m_chkCategoryDetail.TabIndex = 15;
			this.m_chkCategoryDetail.Text = "詳細表示";
			this.m_chkCategoryDetail.UseVisualStyleBackColor = true;
			// 
			// SearchSettingForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 12F );
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size( 472, 303 );
			this.Controls.Add( this.m_chkCategoryDetail );
			this.Controls.Add( this.m_buttonResetCategory );
			this.Controls.Add( this.m_buttonStopComm );
			this.Controls.Add( this.m_buttonRefreshCategory );
			this.Controls.Add( this.m_edtCategoryFoler );
			this.Controls.Add( this.m_edtCategories );
			this.Controls.Add( this.m_buttonCancel );
			this.Controls.Add( this.m_buttonOk );
			this.Controls.Add( this.m_label4 );
			this.Controls.Add( this.m_label3 );
			this.Controls.Add( this.m_label2 );
			this.Controls.Add( this.m_comboBoxKeywordsNot );
			this.Controls.Add( this.m_comboBoxKeywordsOr );
			this.Controls.Add( this.m_comboBoxKeywordsAnd );
			this.Controls.Add( this.m_buttonCatFolder );
			this.Controls.Add( this.m_treeCategory );
			this.Icon = ( ( System.Drawing.Icon )( resources.GetObject( "$this.Icon" ) ) );
			this.MinimumSize = new System.Drawing.Size( 480, 330 );
			this.Name = "SearchSettingForm";
			this.ShowInTaskbar = false;
			this.Text = "検索条件設定";
			this.Closing += new System.ComponentModel.CancelEventHandler( this.onForm_Closing );
			this.Load += new System.EventHandler( this.onForm_Load );
			this.ResumeLayout( false );
			this.PerformLayout();
		}

		//
		//	@brief	フォーム読み込み時イベント
		//
		private void	onForm_Load( object sender, EventArgs args )
		{
			// Load and Closing both go through protected my* methods, so the event handlers stay
			// one-line forwards.
			myOnLoadForm();
		}

		//
		//	@brief	フォーム終了時イベント
		//
		private void	onForm_Closing( object sender, System.ComponentModel.CancelEventArgs args )
		{
			myOnClosingForm();
		}

		//
		//	@brief	カテゴリデータフォルダ選択ボタンクリックイベント
		//
		private void	buttonCatFolder_Click( object sender, EventArgs args )
		{
			myOnCatFolder_Click();
		}

		//
		//	@brief	ツリーを展開する直前イベント
		//
		private void	treeViewBeforeExpandHandler( object sender, TreeViewCancelEventArgs args )
		{
			myOnTreeViewBeforeExpand( args );
		}

		//
		//	@brief	チェックボックスがクリックされた時のイベント
		//
		private void treeViewAfterCheckHandler( object sender, TreeViewEventArgs args )
		{
			myOnTreeViewAfterCheck( args );
		}

		//
		//	@brief	Category連続取得ボタン
		//
		private void	buttonRefreshCategory_Click( object sender, EventArgs args )
		{
			myOnRefreshCategory();
		}

		//
		//	@brief	通信中止ボタン
		//
		private void	buttonStopComm_Click( object sender, EventArgs args )
		{
			myOnStopComm();
		}

		//
		//	@brief	カテゴリ削除ボタン
		//
		private void	buttonResetCategory_Click( object sender, EventArgs args )
		{
			myOnResetCategory();
		}

		//
		//	@brief	キャンセルボタン
		//
		private void	buttonCancel_Click( object sender, EventArgs args )
		{
			myOnCancel();
		}

		//
		//	@brief	OKボタン
		//
		private void	buttonOk_Click( object sender, EventArgs args )
		{
			myOnOK();
		}

		//
		//	@brief	検索条件を取得
		//
		public CSearchSetting	GetResult()
		{
			// Returns the edited copy, not the object given to the constructor; after Dispose this
			// is null.
			return m_pSearchSetting;
		}

		//
		//	非GUI処理
		//

		//
		//	@brief	非同期処理進捗変更イベント
		//
		protected void	onProgressChanged( object sender, ProgressChangedEventArgs args )
		{
		}

		//
		//	@brief	非同期処理完了イベント
		//
		protected void	onRunWorkerComplete( object sender, RunWorkerCompletedEventArgs args )
		{
			CYahooSoapThread pThread = ( CYahooSoapThread )( args.Result );
			endSoapThread( pThread );
		}

		//
		//	@brief	スレッド終了
		//
		protected void	endSoapThread( CYahooSoapThread pThread )
		{
			// A null setting means releaseResources has already run, so a late completion only
			// disposes its thread and touches no released member.
			if ( null == m_pSearchSetting )
			{
				if ( null != pThread )				//	スレッドのDispose
				{
					pThread.Dispose();
				}
				return;
			}

			//	カテゴリ情報の取得結果にスレッド完了を通知
			// The category is gone when a reset above it removed its node.
			CYahooCategory pCategory = m_pTreeBuilder.FindCategory( pThread );
			if ( null != pCategory )
			{
				pCategory.OnEndThread( pThread );
			}

			// The tree node is refreshed before the manager is told the thread ended, because the
			// manager disposes the thread in that call.
			TreeNode pTreeNode = m_pTreeBuilder.UpdateTreeNodeByThread( pThread );

			//	スレッドマネージャに終了を伝え、パラメータを回収
			m_pThreads.OnEndYahooSoapThread( pThread );		// ここでスレッドのDispose

			int nRootCategoryId = pThread.GetRootCategoryId();

			// A root id of -1 marks a single fetch started by expanding a node; any other value
			// belongs to a chain started by the refresh button.
			if ( nRootCategoryId != -1 )
			{ // 連続取得処理

				if ( null != pTreeNode )
				{
					TreeNode pNextRelative = m_pTreeBuilder.GetNextRelative( pTreeNode, nRootCategoryId );
					if ( null != pNextRelative )
					{
						if ( beginSoapThread( pNextRelative, nRootCategoryId ) )
						{
							// Returning here keeps the root id in the list, so a further refresh
							// or reset is still refused while the chain continues.
							return;
						}
					}
				}

				// The chain ends when no next relative exists or its start fails, and removing the
				// id lets a new chain or a reset begin.
				for ( int i = 0; i < m_aryRefreshCategories.Count; ++i )
				{
					if ( m_aryRefreshCategories[i] == nRootCategoryId )
					{
						m_aryRefreshCategories.RemoveAt( i );
						break;
					}
				}
			}
		}

		//
		//	@brief	スレッドを開始する
		//
		protected bool	beginSoapThread( TreeNode pTreeNode, int nRootCategoryId )
		{
			CYahooCategory pCategory = ( CYahooCategory )( pTreeNode.Tag );

			// A false result from the manager means no thread was started, and the node is left as
			// it is.
			if ( !m_pThreads.BeginYahooSoapThread( pCategory, nRootCategoryId ) )
			{
				return false;
			}

			m_pTreeBuilder.UpdateTreeNode( pTreeNode );

			return true;
		}

		//
		//	@brief	ロード時処理
		//
		protected void	myOnLoadForm()
		{
			Cursor = Cursors.WaitCursor;

			// ウィンドウ位置を復元
			Size pDefaultSize	= new Size( 0, 0 );
			m_pRegistry.LoadFormPosition( "SearchSettingWindow", this, pDefaultSize );

			// カテゴリ情報の保存パス表示
			m_edtCategoryFoler.Text = m_strCategoryFolder;
			// カテゴリ情報ファイル読み込み
			string strCategoryFilePath = System.IO.Path.Combine( m_strCategoryFolder, "ThimphuYahooCategory.dat" );
			CYahooCategory pAllCategory = new CYahooCategory( -1, null );
			// If the file cannot be read, an empty category object replaces the one that the
			// partial load may have filled.
			if ( !CYahooCategory.LoadFromTheFile( strCategoryFilePath, pAllCategory ) )
			{ // 読み込み失敗してたら、空っぽで作る
				pAllCategory = new CYahooCategory( 0, null );
			}

			// 検索フレーズ読み込み
			m_pCmbKeywordsAnd.LoadHistory( false );
			m_pCmbKeywordsOr.LoadHistory( false );
			m_pCmbKeywordsNot.LoadHistory( false );

			// 検索フレーズ表示
			m_comboBoxKeywordsAnd.Text	= m_pSearchSetting.GetKeywordsAnd();
			m_comboBoxKeywordsOr.Text	= m_pSearchSetting.GetKeywordsOr();
			m_comboBoxKeywordsNot.Text	= m_pSearchSetting.GetKeywordsNot();

			// カテゴリ登録
			{
				// The root node added here is the one myOnClosingForm reads back as Nodes[0] when
				// it saves the file.
				m_pTreeBuilder.AddTreeNode( null, pAllCategory );
			}

			// 選択済みカテゴリをマーク
			TreeNode pSelected = null;
			for ( int nIndex = 0; nIndex < m_pSearchSetting.NumCategories(); ++nIndex )
			{
				int nCategoryId = m_pSearchSetting.GetCategoryId( nIndex );

				// Checks set from code raise AfterCheck with action Unknown, so they redraw the
				// text but do not add the categories to the setting a second time.
				TreeNode pTreeNode = m_pTreeBuilder.SetCheckCategory( nCategoryId );
				if ( pTreeNode != null && pSelected == null )
				{
					// Only the first category found gets selected, so the tree scrolls to one
					// checked node.
					pSelected = pTreeNode;
				};
			}

			if ( null != pSelected )
			{
				m_pTreeBuilder.SelectTreeNode( pSelected );
			}


			{
				// Refreshボタンは非表示
				m_buttonRefreshCategory.Visible = false;
			}

			Cursor = Cursors.Default;
		}

		//
		//	@brief	閉じる時の処理
		//
		protected void	myOnClosingForm()
		{
			// 検索フレーズセーブ
			m_pCmbKeywordsAnd.SaveHistory( true );
			m_pCmbKeywordsOr.SaveHistory( true );
			m_pCmbKeywordsNot.SaveHistory( true );

			// 動作中のスレッドをすべてキャンセルして待つ
			m_pThreads.CancelAllThread();

			// ウィンドウ位置を覚える
			m_pRegistry.SaveFormPosition( "SearchSettingWindow", this );

			// カテゴリ情報ファイル書き込み
			string strCategoryFilePath = System.IO.Path.Combine( m_strCategoryFolder, "ThimphuYahooCategory.dat" );
			CYahooCategory pCategory = ( CYahooCategory )m_treeCategory.Nodes[0].Tag;
			CYahooCategory.SaveToTheFile( strCategoryFilePath, pCategory );
		}

		//
		//	@brief	カテゴリ情報の保存場所
		//
		protected void	myOnCatFolder_Click()
		{
			using ( FolderBrowserDialog dlgBrowse = new FolderBrowserDialog() )
			{
				dlgBrowse.SelectedPath = m_strCategoryFolder;
				dlgBrowse.Description = "一度取得したカテゴリ情報は自動的にPCに保存されます。\nこの情報を保存するフォルダを指定してください。" + '\n' + "指定がなければ「マイドキュメント」フォルダに保存されます。";
				if ( DialogResult.OK == dlgBrowse.ShowDialog() )
				{
					string strBuf = dlgBrowse.SelectedPath;

					m_strCategoryFolder		= strBuf;
					m_edtCategoryFoler.Text	= strBuf;
					// The tree already loaded is kept, and on close it is written into the newly
					// chosen folder.
					m_pRegistry.WriteProfileString( "MainSetting", "CategoryDataFolder", m_strCategoryFolder );
				}
			}
		}

		//
		//	@brief	カテゴリツリー展開直前イベント
		//
		protected void	myOnTreeViewBeforeExpand( TreeViewCancelEventArgs args )
		{
			TreeNode pSelect = args.Node;

			// The result is ignored and expansion is never cancelled. A node that needs no fetch
			// simply expands.
			beginSoapThread( pSelect, -1 );
		}

		//
		//	@brief	カテゴリツリーチェックマーク変更直後イベント
		//
		protected void	myOnTreeViewAfterCheck( TreeViewEventArgs args )
		{
			// A user click is the only action that changes the setting; check changes from code
			// only refresh the summary text.
			if ( TreeViewAction.Unknown != args.Action )
			{ // カテゴリ検索条件保存

				TreeNode pSelect = args.Node;

				if ( null != pSelect.Tag )
				{
					CYahooCategory pCategory = ( CYahooCategory )( pSelect.Tag );

					if ( args.Node.Checked )
					{
						m_pSearchSetting.AddNewCategory( pCategory );
					}
					else
					{
						m_pSearchSetting.RemoveCategory( pCategory );
					}
				}
			}

			// 選択済みカテゴリの表示更新
			m_edtCategories.Text = m_pSearchSetting.GetDispCategories();
		}

		//
		//	@brief	カテゴリ連続取得
		//
		protected void	myOnRefreshCategory()
		{
			// 選択されている部分を取得
			if ( DialogResult.Yes == MessageBox.Show( "選択したカテゴリ以下の、全ての未取得カテゴリ情報を取得します。" + '\n' + "よろしいですか？", this.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question ) )
			{
				TreeNode pTreeNode = m_pTreeBuilder.GetSelectedNode();
				if ( null == pTreeNode )
				{
					MessageBox.Show( "情報を取得したいカテゴリを選んでください。", this.Text );
					return;
				}

				int nRootCategoryId = ( ( CYahooCategory )( pTreeNode.Tag ) ).CategoryId();
				// Asking again for the running root returns silently. For example, with the list
				// holding 42, choosing root 42 does nothing, while choosing 7 shows the busy
				// message.
				for ( int i = 0; i < m_aryRefreshCategories.Count; ++i )
				{
					if ( m_aryRefreshCategories[i] == nRootCategoryId )
					{
						return;
					}
				}
				if ( 0 < m_aryRefreshCategories.Count )
				{
					MessageBox.Show( "現在通信中の処理があります。", this.Text );
					return;
				}
				m_aryRefreshCategories.Add( nRootCategoryId );

				Cursor = Cursors.WaitCursor;

				// A false result means this node needs no fetch, so the chain starts from its next
				// relative under the same root. With none started, the root id goes again.
				if ( !beginSoapThread( pTreeNode, nRootCategoryId ) )
				{ // 指定ノードまでのカテゴリは全て取得済みだった場合、下の子のノードを取得
					TreeNode pNextRelative = m_pTreeBuilder.GetNextRelative( pTreeNode, nRootCategoryId );
					if ( null == pNextRelative || !beginSoapThread( pNextRelative, nRootCategoryId ) )
					{
						// No thread was started, so the id is removed at once; otherwise
						// endSoapThread removes it when the chain ends.
						m_aryRefreshCategories.Remove( nRootCategoryId );
					}
				}

				Cursor = Cursors.Default;
			}
		}

		//
		//	@brief	通信中止
		//
		protected void	myOnStopComm()
		{
			m_pThreads.CancelAllThread();
		}

		//
		//	@brief	カテゴリー削除
		//
		protected void	myOnResetCategory()
		{
			// 選択されている部分を取得
			TreeNode pTreeNode = m_pTreeBuilder.GetSelectedNode();

			if ( DialogResult.Yes == MessageBox.Show( "選択したカテゴリ以下の、全てカテゴリ情報を削除します。" + '\n' + "（あとで再取得可能です）" + '\n' + "よろしいですか？", this.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question ) )
			{
				// Only chained fetches block a reset; a single fetch from an expand may still be
				// running.
				if ( 0 < m_aryRefreshCategories.Count )
				{
					MessageBox.Show( "現在通信中の処理があります。", this.Text );
					return;
				}

				if ( null == pTreeNode )
				{
					MessageBox.Show( "削除するカテゴリを選んでください。", this.Text );
					return;
				}

				// カテゴリ情報をリセットして、ノードにも反映
				CYahooCategory pCategory = ( CYahooCategory )( pTreeNode.Tag );
				// Category state is reset first and the node is then rebuilt from it.
				pCategory.ResetStatus();
				m_pTreeBuilder.ResetTreeNode( pTreeNode );
			}
		}

		//
		//	@brief	キャンセルボタンイベント
		//
		protected void	myOnCancel()
		{
			DialogResult = DialogResult.Cancel;
		}

		//
		//	@brief	OKボタン
		//
		protected void	myOnOK()
		{
			// キーワードAND
			m_pSearchSetting.SetKeywordsAnd( m_comboBoxKeywordsAnd.Text );
			// キーワードOR
			m_pSearchSetting.SetKeywordsOr( m_comboBoxKeywordsOr.Text );
			// キーワードNOT
			m_pSearchSetting.SetKeywordsNot( m_comboBoxKeywordsNot.Text );

			// エラーチェック
			if ( m_pSearchSetting.IsCategoriesEmpty() )
			{ // カテゴリが1つも選ばれていない
				MessageBox.Show( "検索したいカテゴリをひとつ以上選んでください。" );
			}
			else if ( m_pSearchSetting.IsKeywordsEmpty() )
			{ // キーワードが全て未入力
				MessageBox.Show( "検索キーワードを最低ひとつ入力してください。" );
			}
			else
			{
				DialogResult = DialogResult.OK;
			}
		}

		//
		//	@brief	ダブルクリックイベント
		//
		protected void myOnMouseDoubleClick( Object sender, MouseEventArgs args )
		{
			if ( args.Button == MouseButtons.Right )
			{
				// The refresh button is hidden on load; a right double-click on the form
				// background toggles it.
				m_buttonRefreshCategory.Visible = !m_buttonRefreshCategory.Visible;
			}
		}

		/// <summary>
		/// Designer-created controls, assigned in InitializeComponent. The constructor reads them
		/// for the helpers, so it must call InitializeComponent first.
		/// </summary>
		private TreeView	m_treeCategory;
		private Button		m_buttonCatFolder;
		private Label		m_label2;
		private ComboBox	m_comboBoxKeywordsAnd;
		private Label		m_label3;
		private ComboBox	m_comboBoxKeywordsOr;
		private Label		m_label4;
		private ComboBox	m_comboBoxKeywordsNot;
		private Button		m_buttonOk;
		private Button		m_buttonCancel;
		private TextBox		m_edtCategories;
		private TextBox		m_edtCategoryFoler;
		private Button		m_buttonRefreshCategory;
		private Button		m_buttonStopComm;
		private Button		m_buttonResetCategory;
		private CheckBox	m_chkCategoryDetail;
		private System.ComponentModel.Container components;
	}
}
