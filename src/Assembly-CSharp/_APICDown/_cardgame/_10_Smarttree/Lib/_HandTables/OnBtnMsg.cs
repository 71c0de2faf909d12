public delegate void OnBtnMsg();
